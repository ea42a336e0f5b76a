// Stand-in for the maker's Axis.Core contracts library: argument checks with a formatted message.
namespace Axis.Core.Contracts
{
    using System;
    using System.Globalization;

    public static partial class Parameter
    {
        public static void Requires(bool condition, string format, params object[] args)
        {
            if (!condition)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, format, args));
            }
        }
    }
}
