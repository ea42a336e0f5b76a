namespace System.Collections.Generic
{
    using System.Collections.Specialized;

    /// <summary>
    /// Extensions to the Dictionary class.
    /// </summary>
    public static class DictionaryExtensions
    {
        /// <summary>
        /// Converts the IDictionary to a NameValueCollecton.
        /// </summary>
        /// <param name="source">The dictionary to convert.</param>
        /// <returns>A NameValueCollection.</returns>
        public static NameValueCollection ToNameValueCollection(this IDictionary<string, string> source)
        {
            var collection = new NameValueCollection();

            foreach (var kvp in source)
            {
                // Add appends a value under a key that is already present instead of replacing it.
                // A null source throws in the foreach.
                collection.Add(kvp.Key, kvp.Value);
            }

            return collection;
        }
    }
}
