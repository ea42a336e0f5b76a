namespace System
{
    /// <summary>
    /// Extensions to the <see cref="string"/>
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        ///  Checks for the string “other” in the source string using the specified comparison option. 
        /// </summary>
        /// <param name="source">Source string</param>
        /// <param name="other">The string to check for</param>
        /// <param name="comparison">The comparison operation StringComparison to use. </param>
        /// <returns>True if it finds #other in #source otherwise false. </returns>
        public static bool Contains(this string source, string other, StringComparison comparison)
        {
            // IndexOf returns 0 for an empty other, so an empty string is always contained. A null
            // source or a null other throws.
            return source.IndexOf(other, comparison) >= 0;
        }

        /// <summary>
        /// Checks if the current source equals the other string with comparison to upper/lower letters, so file.jpg is 
        /// equal to file.JPG
        /// </summary>
        /// <param name="source">Source string</param>
        /// <param name="other">Other string</param>
        /// <returns>True if the strings are equal with the same comparison, ignoring upper/lower letters.</returns>
        public static bool EqualsIgnoreCase(this string source, string other)
        {
            // This is an ordinal comparison that ignores case, so culture-specific casing rules
            // never apply. Two nulls are equal, and null never equals a non-null string.
            return string.Equals(source, other, StringComparison.OrdinalIgnoreCase);
        }
    }
}
