/*
 * Lets a collection of key/value pairs be used somewhat like a dictionary while still allowing
 * repeated keys and repeated pairs. Lookups and removals scan the collection, and pairs are
 * compared through their Equals, so a match needs both key and value to be equal. Whether a
 * duplicate is accepted depends on the collection that sits underneath.
 */
using System.Collections.Generic;
using System.Linq;

namespace DallaLia.Portable.RestClient.Extensions
{
    public static class EnumerableExtensions
    {
        public static void Add<TKey, TValue>(this ICollection<KeyValuePair<TKey, TValue>> collection, TKey key, TValue value)
        {
            collection.Add(new KeyValuePair<TKey, TValue>(key, value));
        }
        
        public static void AddRange<TKey, TValue>(this ICollection<KeyValuePair<TKey, TValue>> collection, IEnumerable<KeyValuePair<TKey, TValue>> items)
        {
            foreach (var pair in items)
            {
                collection.Add(pair);
            }
        }

        public static bool Contains<TKey, TValue>(this ICollection<KeyValuePair<TKey, TValue>> collection, TKey key, TValue value)
        {
            return collection.Contains(new KeyValuePair<TKey, TValue>(key, value));
        }
        
        public static bool ContainsKey<TKey, TValue>(this ICollection<KeyValuePair<TKey, TValue>> collection, TKey key)
        {
            // Compares through the Equals of each stored key, so a stored null key would throw
            // here.
            return collection.Any(item => item.Key.Equals(key));
        }

        public static void Remove<TKey, TValue>(this ICollection<KeyValuePair<TKey, TValue>> collection, TKey key, TValue value, bool removeAll = false)
        {
            if (!removeAll)
            {
                collection.Remove(new KeyValuePair<TKey, TValue>(key, value));
            }
            else
            {
                // Remove returns false once no equal pair is left, so the loop removes every copy.
                // For example, [(a,1),(a,1),(b,2)] becomes [(b,2)].
                while (collection.Remove(new KeyValuePair<TKey, TValue>(key, value))) { }
            }
        }

        public static void RemoveByKey<TKey, TValue>(this ICollection<KeyValuePair<TKey, TValue>> collection, TKey key, bool removeAll = false)
        {
            if (!removeAll)
            {
                // FirstOrDefault returns the default pair when no key matches, so the check below
                // treats a default pair as "not found" and stops.
                var pair = collection.FirstOrDefault(it => it.Key.Equals(key));
                if (pair.Equals(default(KeyValuePair<TKey, TValue>))) { return; }

                collection.Remove(pair);
            }
            else
            {
                // Looks up and removes the first pair with the key on each pass until none is
                // left, whatever their values.
                while (true)
                {
                    var pair = collection.FirstOrDefault(it => it.Key.Equals(key));
                    if (pair.Equals(default(KeyValuePair<TKey, TValue>))) { return; }

                    var success = collection.Remove(pair);
                    // Stops if the found pair can't be removed, so the loop can't repeat forever
                    // on the same pair.
                    if (!success) { return; }
                }
            }
        }
    }
}
