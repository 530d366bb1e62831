using System.Collections.Generic;
using System.Threading;

namespace TwinCAT.Measurement.Scope.API.Helper
{
    /// <summary>
    /// extensions for the plugin request required <see cref="Dictionary{TKey, TValue}"/>
    /// </summary>
    public static class DictionaryExtension
    {

        /// <summary>
        /// removes an item from the <paramref name="dictionary"/>
        /// </summary>
        /// <typeparam name="TKey"></typeparam>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="dictionary"></param>
        /// <param name="key">key of the item which should be removed</param>
        /// <returns><paramref name="key"/> has been removed</returns>
        public static bool TryRemove<TKey, TValue>(this Dictionary<TKey, TValue> dictionary,
            TKey key)
        {
            // Unlike Remove alone, the return reports whether the key existed, and nothing is
            // thrown for a missing key.
            if (dictionary.ContainsKey(key))
            {
                dictionary.Remove(key);
                return true;
            }

            return false;
        }

        /// <summary>
        /// adds an item to the <paramref name="dictionary"/> with the next key (assuming <paramref name="key"/> is used to key the dictionary)
        /// </summary>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="dictionary"></param>
        /// <param name="key">will be incremented befor adding the <paramref name="value"/></param>
        /// <param name="value">value to be added</param>
        /// <returns>new key the <paramref name="value"/> has been added with</returns>
        public static int AddIncrementedKey<TValue>(this Dictionary<int, TValue> dictionary,
            ref int key,
            TValue value)
        {
            // The shared counter is advanced atomically, but the dictionary add itself is not
            // synchronized; a key already present makes Add throw.
            int RealKey = Interlocked.Increment(ref key);
            dictionary.Add(RealKey, value);
            return RealKey;
        }
    }
}
