// Stand-in for the maker's Axis.Core contracts library: internal assertions.
namespace Axis.Core.Contracts
{
    using System;
    using System.Globalization;

    public static class Asserter
    {
        public static void Fail(string message, params object[] args) => throw FailException(message, args);

        public static Exception FailException(string message, params object[] args) =>
            new InvalidOperationException(Format(message, args));

        public static void Requires(bool condition, string message = "Assertion failed.", params object[] args)
        {
            if (!condition)
            {
                Fail(message, args);
            }
        }

        internal static string Format(string message, object[] args) =>
            args == null || args.Length == 0 ? message : string.Format(CultureInfo.InvariantCulture, message, args);
    }
}
