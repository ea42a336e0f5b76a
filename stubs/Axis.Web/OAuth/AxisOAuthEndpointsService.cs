// Stand-in for the maker's Axis.Web OAuth library: the OAuth endpoints, under the REST host the
// program's web-service setting names (the cloud stand-in, which serves the sign-in page).
namespace Axis.Web.OAuth
{
    using System;
    using System.Threading.Tasks;
    using Axis.Web.WebService;

    public class AxisOAuthEndpointsService : IAxisOAuthEndpointsService
    {
        private readonly IAxisWebServiceHostsService hostsService;

        public AxisOAuthEndpointsService(IAxisWebServiceHostsService hostsService)
        {
            this.hostsService = hostsService;
        }

        public Task<Uri> GetTemporaryCredentialsEndpointAsync() => Endpoint("request_token");

        public Task<Uri> GetAuthorizeEndpointAsync() => Endpoint("authorize");

        public Task<Uri> GetTokenCredentialsEndpointAsync() => Endpoint("access_token");

        private Task<Uri> Endpoint(string name) => Task.FromResult(RestCall.Address(hostsService, "oauth/" + name));
    }
}
