/*
 * Splits a sequence lazily into consecutive chunks of size items. For example, five items with
 * size 2 yield [a,b], [c,d], [e].
 */
using System.Collections.Generic;
using System.Linq;

namespace Braroro.Elvovia.TC.Omnia.HereAdapter.BusinessLogic
{
    public static class BatchLinq
    {
        public static IEnumerable<IEnumerable<TSource>> Batch<TSource>(this IEnumerable<TSource> source, int size)
        {
            TSource[] bucket = null;
            var count = 0;

            foreach (var item in source)
            {
                if (bucket == null)
                    bucket = new TSource[size];

                bucket[count++] = item;

                if (count != size)
                    continue;

                yield return bucket;

                // Clearing the reference makes the next item allocate a new array, so a batch
                // already yielded is never overwritten by later items.
                bucket = null;
                count = 0;
            }

            // Return the last bucket with all remaining elements
            if (bucket != null && count > 0)
                yield return bucket.Take(count).ToArray();
        }
    }
}
