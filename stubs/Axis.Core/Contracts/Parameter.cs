// Stand-in for the maker's Axis.Core contracts library: argument checks.
namespace Axis.Core.Contracts
{
    using System;

    public static partial class Parameter
    {
        public static void RequiresNotNull(object value) => RequiresNotNull(value, null);

        public static void RequiresNotNull(object value, string name)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
        }

        public static void RequiresNotNullOrWhiteSpace(string value) => RequiresNotNullOrWhiteSpace(value, null);

        public static void RequiresNotNullOrWhiteSpace(string value, string name)
        {
            RequiresNotNull(value, name);
            if (string.IsNullOrWhiteSpace(value))
            {
                throw new ArgumentException("Value must not be empty or white space.", name);
            }
        }

        public static void Requires(bool condition) => Requires(condition, "Precondition failed.");

        public static void Requires(bool condition, string message)
        {
            if (!condition)
            {
                throw new ArgumentException(message);
            }
        }
    }
}
