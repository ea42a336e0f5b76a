/*
 * Supplies the HTTP User-Agent value as a fixed product token, a slash and the injected product
 * version, formatted with the invariant culture so the header is the same under every machine
 * locale.
 */
namespace Common.Net
{
    using System.Globalization;
    using Axis.Web.Net;
    using Settings;

    internal class UserAgentConfiguration : IWebUserAgentConfiguration
    {
        private readonly IProductVersion productVersion;

        public UserAgentConfiguration(IProductVersion productVersion)
        {
            this.productVersion = productVersion;
        }

        public string GetUserAgent()
        {
            return string.Format(CultureInfo.InvariantCulture, "Axis Companion Classic/{0}", productVersion.Value);
        }
    }
}
