/*
 * Deep-clones a sequence of PDM objects into a new list by calling DeepClone<T> on each item.
 */
using EVLAZA.PDMObjects;
using System.Collections.Generic;
using System.Linq;

namespace EVLAZA.HelperClasses
{
    public static class CloneExtensions
    {
        public static List<T> DeepCloneList<T>(this IEnumerable<T> source) where T : PDMobjBaseClass
            => source.Select(item => item.DeepClone<T>()).ToList();
    }
}
