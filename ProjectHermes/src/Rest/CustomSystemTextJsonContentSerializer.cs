/*
 * Serializes Refit request and response bodies with System.Text.Json, using the one
 * caller-supplied JsonSerializerOptions instance in every direction. Responses are deserialized
 * straight from the content stream, request objects become a JSON string body, and
 * property-to-field name lookups come from JsonPropertyNameAttribute.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace ProjectHermes.Rest
{
    public sealed class CustomSystemTextJsonContentSerializer : IHttpContentSerializer
    {
        private readonly JsonSerializerOptions _serializerOptions;

        public CustomSystemTextJsonContentSerializer(JsonSerializerOptions serializerOptions)
        {
            _serializerOptions = serializerOptions;
        }
        
        public async Task<T> FromHttpContentAsync<T>(HttpContent content, CancellationToken cancellationToken = default)
        {
            // The stream is disposed when the method returns, and it is read asynchronously
            // instead of being buffered into a string first.
            await using var stream = await content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false);
            return await JsonSerializer.DeserializeAsync<T>(stream, _serializerOptions, cancellationToken).ConfigureAwait(false);
        }

        public HttpContent ToHttpContent<T>(T item)
        {
            // The body is sent as a JSON string with the platform default encoding.
            return new StringContent(JsonSerializer.Serialize(item, _serializerOptions), Encoding.Default, "application/json");
        }

        public string GetFieldNameForProperty(PropertyInfo propertyInfo)
        {
            // Returns null when the property has no JsonPropertyNameAttribute; if there are
            // several, inherited ones included, the first one returned is used.
            return propertyInfo.GetCustomAttributes<JsonPropertyNameAttribute>(true).Select(x => x.Name).FirstOrDefault();
        }
    }
}
