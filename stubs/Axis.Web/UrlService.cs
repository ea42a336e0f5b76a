// Stand-in for the maker's Axis.Web library: reads the query string of an address into names and values.
namespace Axis.Web
{
    using System;
    using System.Collections.Specialized;

    public class UrlService : IUrlService
    {
        public NameValueCollection ParseQueryString(string url)
        {
            var result = new NameValueCollection();
            var start = url.IndexOf('?');
            if (start < 0)
            {
                return result;
            }

            var query = url.Substring(start + 1).Split('#')[0];
            foreach (var pair in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = pair.Split(new[] { '=' }, 2);
                result.Add(Unescape(parts[0]), parts.Length > 1 ? Unescape(parts[1]) : string.Empty);
            }

            return result;
        }

        private static string Unescape(string value) => Uri.UnescapeDataString(value.Replace('+', ' '));
    }
}
