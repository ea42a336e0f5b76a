namespace Common.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    public static class UniqueNameExtensions
    {
        /// <summary>
        /// Returns the name unchanged when no existing name equals it (ignoring case, as file
        /// names do), else the name with the first free " (n)" suffix, n counting from 1.
        /// </summary>
        public static string GetUniqueName(this IEnumerable<string> existingNames, string name)
        {
            var taken = new HashSet<string>(existingNames, StringComparer.OrdinalIgnoreCase);
            if (!taken.Contains(name))
            {
                return name;
            }

            return Enumerable.Range(1, int.MaxValue - 1)
                .Select(n => string.Format(CultureInfo.InvariantCulture, "{0} ({1})", name, n))
                .First(candidate => !taken.Contains(candidate));
        }
    }
}
