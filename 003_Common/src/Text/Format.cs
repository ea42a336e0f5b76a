namespace Common.Text
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using JetBrains.Annotations;

    /// <summary>
    /// Help methods to format strings.
    /// </summary>
    public static class Format
    {
        /// <summary>
        /// Formats the text.
        /// </summary>
        /// <param name="formatText">The format text.</param>
        /// <param name="args">The arguments.</param>
        /// <returns>A formatted text.</returns>
        [StringFormatMethod("formatText")]
        public static string Text(string formatText, params object[] args)
        {
            // Arguments are formatted with the invariant culture, as in FormatInvariant.
            return string.Format(CultureInfo.InvariantCulture, formatText, args);
        }

        /// <summary>
        /// Lists the specified values.
        /// </summary>
        /// <typeparam name="T">The values type.</typeparam>
        /// <param name="values">The values.</param>
        /// <returns>The values as a list.</returns>
        public static string List<T>(IEnumerable<T> values)
        {
            if (values == null)
            {
                return "()";
            }

            // string.Join calls ToString on each item, so null items become empty. For example,
            // [1, null, 3] becomes "(1,,3)".
            return "(" + string.Join(",", values) + ")";
        }

        /// <summary>
        /// Enumerate the values in {}
        /// </summary>
        /// <param name="args">Array of values to enumerate.</param>
        /// <returns>The enumerate string.</returns>
        public static string Values(params object[] args)
        {
            // A null args array passed explicitly makes string.Join throw. Calling with no
            // arguments gives "{}".
            return "{" + string.Join(",", args) + "}";
        }

        /// <summary>
        /// Enumerate in format name-eq-value
        /// </summary>
        /// <param name="name1">Name of value1.</param>
        /// <param name="value1">Value1.</param>
        /// <param name="name2">Name of value2.</param>
        /// <param name="value2">Value2.</param>
        /// <param name="name3">Name of value3.</param>
        /// <param name="value3">Value3.</param>
        /// <param name="name4">Name of value4.</param>
        /// <param name="value4">Value4.</param>
        /// <param name="name5">Name of value5.</param>
        /// <param name="value5">Value5.</param>
        /// <returns>NamedValues formatted string.</returns>
        public static string NamedValues(
            string name1,
            object value1,
            string name2 = null,
            object value2 = null,
            string name3 = null,
            object value3 = null,
            string name4 = null,
            object value4 = null,
            string name5 = null,
            object value5 = null)
        {
            // Name and value pairs are written as {a=1,b=2}, with no escaping. The value is
            // formatted with the current culture.
            var s = "{";

            if (name1 != null)
            {
                // When name1 is null but a later name is set, the output starts with a comma, for
                // example "{,b=2}".
                s += $"{name1}={value1}";
            }

            if (name2 != null)
            {
                s = s + $",{name2}={value2}";
            }

            if (name3 != null)
            {
                s = s + $",{name3}={value3}";
            }

            if (name4 != null)
            {
                s = s + $",{name4}={value4}";
            }

            if (name5 != null)
            {
                s = s + $",{name5}={value5}";
            }

            return s + "}";
        }
    }
}
