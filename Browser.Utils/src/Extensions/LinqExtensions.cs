/*
 * DistinctBy yields elements lazily, keeping the first element seen for each key and dropping
 * later ones with an equal key.
 */
using System;
using System.Collections.Generic;

namespace Browser.Utils.Extensions
{
    /// <summary>
    /// linq扩展包
    /// </summary>
    public static class LinqExtensions
    {
        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            HashSet<TKey> seenKeys = new HashSet<TKey>();
            foreach (TSource element in source)
            {
                // HashSet.Add returns false for a key already present. For example, keys 1, 2, 1
                // yield only the first two elements.
                if (seenKeys.Add(keySelector(element)))
                {
                    yield return element;
                }
            }
        }
    }
}
