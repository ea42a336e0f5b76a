using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace CameraCompanion.Media.Streaming
{
    /// <summary>
    /// Name/value pairs of a URL query in the order added, written as "a=1&amp;b=x" with the values
    /// escaped and without the leading question mark.
    /// </summary>
    internal class UrlQueryParts
    {
        private readonly List<KeyValuePair<string, string>> parts = new List<KeyValuePair<string, string>>();

        public void Add(string key, object value)
        {
            Axis.Core.Contracts.Parameter.RequiresNotNullOrWhiteSpace(key);

            parts.Add(new KeyValuePair<string, string>(key, Convert.ToString(value, CultureInfo.InvariantCulture)));
        }

        public override string ToString() =>
            string.Join("&", parts.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? string.Empty)));
    }
}
