/*
 * Lazily yields only the first item for each key the selector returns, keeping source order.
 */
using System;
using System.Collections.Generic;

namespace InvoiceOne.DI.Extentions
{
    public static class ListExtensions
    {
        public static IEnumerable<TSource> DistinctBy<TSource, TOut>(
            this IEnumerable<TSource> enumerable, Func<TSource, TOut> predicate)
        {
            var distinct = new HashSet<TOut>();

            foreach (var item in enumerable)
            {
                // Add returns false for a key already seen, so keys 1,2,1 yield only the first two
                // items.
                if (distinct.Add(predicate(item)))
                {
                    yield return item;
                }
            }
        }
    }
}
