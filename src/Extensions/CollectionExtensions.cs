/*
 * Random picks from collections: one item, a given number of items with repeats allowed, and an
 * in-place shuffle.
 */
using System.Collections.Generic;
using System.Linq;
using Random = UnityEngine.Random;

namespace Extensions
{
    public static class CollectionExtensions
    {
        public static T GetRandomItem<T>(this IEnumerable<T> items)
        {
            List<T> list = items.ToList();
            // Unity's integer Random.Range excludes its upper bound, so the index runs from 0 to
            // Count - 1; an empty collection has no item, and indexing it throws.
            return list[Random.Range(0, list.Count)];
        }

        public static List<T> GetRandomItems<T>(this List<T> items, int count)
        {
            List<T> picked = new List<T>(count);
            for (int i = 0; i < count; i++)
            {
                // Each pick is independent, so an item can appear more than once; a count of 0
                // returns an empty list.
                picked.Add(items[Random.Range(0, items.Count)]);
            }

            return picked;
        }

        public static void Shuffle<T>(this IList<T> items)
        {
            for (int i = items.Count - 1; i > 0; i--)
            {
                // Fisher-Yates: i + 1 lets j equal i, so an item may stay where it is; the loop
                // stops at 1 because index 0 has nothing left to swap with.
                int j = Random.Range(0, i + 1);
                (items[i], items[j]) = (items[j], items[i]);
            }
        }
    }
}
