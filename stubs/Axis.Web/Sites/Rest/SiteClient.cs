// Stand-in for the maker's Axis.Web site web-service library: the site calls as JSON over HTTP to
// the REST host the program's web-service setting names (the cloud stand-in on 127.0.0.1).
// 401 means the token was refused, 409 that the site name is taken.
namespace Axis.Web.Sites.Rest
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Web.OAuth;
    using Axis.Web.WebService;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class SiteClient : ISiteClient
    {
        private readonly IAxisWebServiceHostsService hostsService;

        public SiteClient(IAxisWebServiceHostsService hostsService)
        {
            this.hostsService = hostsService;
        }

        public async Task<IReadOnlyList<SiteDto>> ListSitesAsync(TokenCredentials credentials, CancellationToken ct)
        {
            var text = await SendAsync(HttpMethod.Get, "sites", null, credentials, ct).ConfigureAwait(false);
            return JsonConvert.DeserializeObject<List<SiteDto>>(text);
        }

        public async Task<SiteDto> GetSiteAsync(string id, TokenCredentials credentials, CancellationToken ct)
        {
            var text = await SendAsync(HttpMethod.Get, "sites/" + Uri.EscapeDataString(id), null, credentials, ct).ConfigureAwait(false);
            return JsonConvert.DeserializeObject<SiteDto>(text);
        }

        public async Task<SiteDto> AddSiteAsync(SiteDto site, TokenCredentials credentials, CancellationToken ct)
        {
            var text = await SendAsync(HttpMethod.Post, "sites", site, credentials, ct).ConfigureAwait(false);
            return JsonConvert.DeserializeObject<SiteDto>(text);
        }

        public async Task<long> ReplaceSiteAsync(SiteDto site, TokenCredentials credentials, CancellationToken ct)
        {
            var text = await SendAsync(HttpMethod.Put, "sites/" + Uri.EscapeDataString(site.Id), site, credentials, ct).ConfigureAwait(false);
            return JObject.Parse(text).Value<long>("version");
        }

        public Task RemoveSiteAsync(string id, TokenCredentials credentials, CancellationToken ct)
        {
            return SendAsync(HttpMethod.Delete, "sites/" + Uri.EscapeDataString(id), null, credentials, ct);
        }

        private Task<string> SendAsync(HttpMethod method, string path, object body, TokenCredentials credentials, CancellationToken ct)
        {
            return RestCall.SendAsync(hostsService, method.Method, path, body, credentials, ct, status =>
                status == HttpStatusCode.Unauthorized ? new InvalidCredentialsWebException("The site web service refused the token.")
                : status == HttpStatusCode.Conflict ? new SiteNameExistsWebException("A site with that name already exists.")
                : (Exception)null);
        }
    }
}
