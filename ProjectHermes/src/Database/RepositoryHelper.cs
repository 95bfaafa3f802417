/*
 * Static helpers that turn raw LiteDB results into typed objects and dates, tolerating null or
 * empty input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LiteDB;

namespace ProjectHermes.Database
{
    public static class RepositoryHelper
    {
        /// <summary>
        /// Each document's first value is rendered with ToString, parsed as a JSON array, and each
        /// element is mapped to T by the global BsonMapper. A value holding two elements adds two
        /// items, and blank text adds none.
        /// </summary>
        public static List<T> DeserializeResults<T>(IEnumerable<BsonValue> bsonDocuments)
        {
            var results = new List<T>();
            if (bsonDocuments == null)
            {
                return results;
            }

            foreach (var bsonValue in bsonDocuments)
            {
                var value = bsonValue.AsDocument.Values.FirstOrDefault()?.ToString() ?? "";

                if (!String.IsNullOrWhiteSpace(value))
                {
                    results.AddRange(JsonSerializer.DeserializeArray(value).Select(x => x.AsDocument).Select(x => BsonMapper.Global.ToObject<T>(x)));
                }
            }

            return results;
        }

        /// <summary>
        /// Returns DateTime.MinValue when there is no first value or it is not a date. Local
        /// conversion happens before taking the date, so a late-evening UTC time can become the
        /// next day.
        /// </summary>
        public static DateTime BsonDocumentToDate(BsonDocument bsonDocument, bool convertToLocalTime = false)
        {
            if (bsonDocument == null || bsonDocument.Values.Count == 0)
            {
                return DateTime.MinValue;
            }

            var value = bsonDocument.Values.First();
            if (!value.IsDateTime)
            {
                return DateTime.MinValue;
            }

            return convertToLocalTime ? value.AsDateTime.ToLocalTime().Date : value.AsDateTime.Date;
        }
    }
}
