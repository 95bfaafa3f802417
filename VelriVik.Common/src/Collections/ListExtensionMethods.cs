using System;
using System.Collections.Generic;

namespace VelriVik.Common.Collections
{
    public static class ListExtensionMethods
    {
        /// <summary>
        /// Inserts the item before the first item that sorts after it, so equal items keep their
        /// arrival order.
        /// </summary>
        public static void AddSorted<T>(this IList<T> list, T item) where T : IComparable<T>
        {
            var index = 0;

            while (index < list.Count && list[index].CompareTo(item) <= 0)
            {
                index++;
            }

            list.Insert(index, item);
        }

        public static void RemoveAll<T>(this ICollection<T> list, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                list.Remove(item);
            }
        }
    }
}
