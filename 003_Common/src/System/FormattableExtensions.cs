namespace System
{
    using Axis.Core.Contracts;

    /// <summary>
    /// Extension for <see cref="IFormattable"/>.
    /// </summary>
    public static class FormattableExtensions
    {
        /// <summary>
        /// Gets the invariant string of a formatable object.
        /// </summary>
        /// <param name="source">The source object.</param>
        /// <returns>The string using invariant culture.</returns>
        public static string ToInvariantString(this IFormattable source)
        {
            // Null is rejected here by the contract helper instead of surfacing later as a
            // NullReferenceException from the ToString call.
            Parameter.RequiresNotNull(source, nameof(source));
            // An empty format string asks the type for its general format, so 1234.5 becomes
            // "1234.5" no matter what the thread culture is.
            return source.ToString(string.Empty, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
