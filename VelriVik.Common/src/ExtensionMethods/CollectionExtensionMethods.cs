/*
 * Treats a null sequence as empty; otherwise Any reads at most one element.
 */
using System.Collections.Generic;
using System.Linq;

namespace VelriVik.Common.ExtensionMethods
{
    public static class CollectionExtensionMethods
    {
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source)
        {
            return source == null || !source.Any();
        }
    }
}
