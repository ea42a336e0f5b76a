/*
 * Carries the URL and status of one finished browser resource load from the request handler to the
 * sign-in view model, which closes the window on a non-success status.
 */
using System.Diagnostics.CodeAnalysis;
using CefSharp;

namespace CameraCompanion.SignIn.OpenId.Web
{
    public class LoadCompletedData
    {
        [SuppressMessage("Microsoft.Design", "CA1054:UriParametersShouldNotBeStrings", MessageId = "0#", Justification = "We only want the URL here.")]
        public LoadCompletedData(string requestUrl, UrlRequestStatus status)
        {
            RequestUrl = requestUrl;
            Status = status;
        }

        [SuppressMessage("Microsoft.Design", "CA1056:UriPropertiesShouldNotBeStrings", Justification = "We only want the URL here.")]
        public string RequestUrl { get; }
        public UrlRequestStatus Status { get; }
    }
}
