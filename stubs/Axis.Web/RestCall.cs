// Stand-in helper for the maker's Axis.Web library: the address of a path under, and one JSON call to,
// the REST host the program's web-service setting names (the cloud stand-in on 127.0.0.1), failures as
// AxisWebException (or the exception the caller maps an answer's status to).
namespace Axis.Web
{
    using System;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Web.OAuth;
    using Axis.Web.WebService;
    using Newtonsoft.Json;

    internal static class RestCall
    {
        private static readonly HttpClient Http = new HttpClient();

        /// <summary>The address of the path under the REST host the setting names.</summary>
        public static Uri Address(IAxisWebServiceHostsService hosts, string path)
        {
            var host = hosts.GetAxisRestWebServiceHost();
            if (string.IsNullOrEmpty(host))
            {
                throw new AxisWebException("No web service host is set.");
            }

            return new Uri(new Uri(host.TrimEnd('/') + "/"), path);
        }

        public static async Task<string> SendAsync(IAxisWebServiceHostsService hosts, string method, string path, object body, TokenCredentials credentials, CancellationToken ct,
            Func<HttpStatusCode, Exception> refusal = null)
        {
            var request = new HttpRequestMessage(new HttpMethod(method), Address(hosts, path));
            if (credentials != null)
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", credentials.Token ?? string.Empty);
            }

            if (body != null)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            }

            HttpResponseMessage response;
            try
            {
                response = await Http.SendAsync(request, ct).ConfigureAwait(false);
            }
            catch (HttpRequestException e)
            {
                throw new AxisWebException("The web service could not be reached.", e);
            }

            using (response)
            {
                var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                var refused = refusal?.Invoke(response.StatusCode);
                if (refused != null)
                {
                    throw refused;
                }

                if (!response.IsSuccessStatusCode)
                {
                    throw new AxisWebException($"The web service answered {(int)response.StatusCode} to {method} {path}.");
                }

                return text;
            }
        }
    }
}
