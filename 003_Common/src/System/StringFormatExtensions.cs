namespace System
{
    using global::System.Text.RegularExpressions;
    using JetBrains.Annotations;

    /// <summary>
    /// Extensions for string formatting.
    /// </summary>
    public static class StringFormatExtensions
    {
        /// <summary>
        /// Uses the given string as a format string. 
        /// It formats the string using the given values and the fix invariant culture.
        /// </summary>
        /// <param name="source"> The format control string. </param>
        /// <param name="values">An array of objects to be formatted and added to the string in source.</param>
        /// <returns>A copy of source with formatted text added.</returns>
        [StringFormatMethod("source")]
        public static string FormatInvariant(this string source, params object[] values)
        {
            // Placeholders and numbers always use the invariant culture, so 1.5 prints as "1.5"
            // even where the UI culture writes "1,5". A string given no values comes back
            // unchanged, braces and all (telemetry data such as "Site {north}").
            return values?.Length == 0 ? source : string.Format(Globalization.CultureInfo.InvariantCulture, source, values);
        }

        /// <summary>
        /// Formats the string with the invariant culture.
        /// </summary>
        /// <param name="source">The source string</param>
        /// <returns>The formatted string</returns>
        [StringFormatMethod("source")]
        public static string FormatInvariant(this FormattableString source)
        {
            // The holes of an interpolated string are formatted with invariant rules only when
            // this overload is chosen. Passing the interpolation straight to a string parameter
            // formats it with the current culture.
            return source.ToString(Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        ///  Uses the given string as a format string. 
        /// It formats with the current thread UI language.
        /// </summary>
        /// <param name="source"> The format control string. </param>
        /// <param name="values">An array of objects to be formatted and added to the string in source.</param>
        /// <returns>A copy of source with formatted text added.</returns>
        [StringFormatMethod("source")]
        public static string FormatUI(this string source, params object[] values)
        {
            // Regex.Unescape runs before formatting, so escape sequences such as \n in the text
            // become real characters. A lone backslash that is not a valid escape makes Unescape
            // throw.
            return string.Format(Globalization.CultureInfo.CurrentCulture, Regex.Unescape(source), values);
        }
    }
}
