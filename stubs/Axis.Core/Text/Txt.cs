// Stand-in for the maker's Axis.Core text helper: Txt.I formats an interpolated string with the invariant culture.
using System;
using System.Globalization;

namespace Axis.Core.Text
{
    public static class Txt
    {
        public static string I(FormattableString text) => text.ToString(CultureInfo.InvariantCulture);
    }
}
