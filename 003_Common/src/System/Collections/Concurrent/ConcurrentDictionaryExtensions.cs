namespace System.Collections.Concurrent
{
    /// <summary>
    /// Extensions for the <see cref="ConcurrentDictionary{TKey,TValue}"/> class.
    /// </summary>
    public static class ConcurrentDictionaryExtensions
    {
        /// <summary>
        /// Adds an element if it does not exists in the dictionary, otherwise replaces the existing element.
        /// </summary>
        /// <typeparam name="TKey">Type of the key.</typeparam>
        /// <typeparam name="TValue">Type of the value.</typeparam>
        /// <param name="dictionary">The dictionary</param>
        /// <param name="key">The key.</param>
        /// <param name="value">The replacement value.</param>
        public static void AddOrUpdate<TKey, TValue>(
            this ConcurrentDictionary<TKey, TValue> dictionary,
            TKey key,
            TValue value)
        {
            // The value passed in always wins over the existing one. The update delegate ignores
            // the old value, so this makes no merge.
            dictionary.AddOrUpdate(key, value, (k, v) => value);
        }
    }
}
