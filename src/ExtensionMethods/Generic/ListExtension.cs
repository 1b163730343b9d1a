/*
 * Removes up to count items from the front of the list and returns them in their original order.
 * For example, list [a,b,c] with count 5 gives c = 3, returns [a,b,c] and leaves the list empty; a
 * count of zero or less removes nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EVLAZA.ExtensionMethods.Generic
{
    public static class ListExtension
    {
        public static IEnumerable<T> RemoveRange<T>(this IList<T> list, int count)
        {
            var c = Math.Min(list.Count, count);
            List<T> result = new List<T>();

            for (int i = 0; i < c; i++)
            {
                result.Add(list[0]);
                list.RemoveAt(0);
            }

            return result;
        }
    }
}
