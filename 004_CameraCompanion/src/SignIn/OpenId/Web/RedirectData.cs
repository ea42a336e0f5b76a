/*
 * Carries the URL and response headers of one browser redirect from the request handler to the
 * session service, which reads the Set-Cookie header for the session id.
 */
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;

namespace CameraCompanion.SignIn.OpenId.Web
{
    public class RedirectData
    {
        [SuppressMessage("Microsoft.Design", "CA1054:UriParametersShouldNotBeStrings", MessageId = "0#", Justification = "We only want the URL here.")]
        public RedirectData(string requestUrl, NameValueCollection responseHeadersHeaders)
        {
            RequestUrl = requestUrl;
            ResponseHeaders = responseHeadersHeaders;
        }

        [SuppressMessage("Microsoft.Design", "CA1056:UriPropertiesShouldNotBeStrings", Justification = "We only want the URL here.")]
        public string RequestUrl { get; }
        public NameValueCollection ResponseHeaders { get; }
    }
}
