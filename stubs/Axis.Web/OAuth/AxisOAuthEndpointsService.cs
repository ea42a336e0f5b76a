// Stand-in for the maker's Axis.Web OAuth library: the OAuth endpoints, on this machine only.
namespace Axis.Web.OAuth
{
    using System;
    using System.Threading.Tasks;

    public class AxisOAuthEndpointsService : IAxisOAuthEndpointsService
    {
        private static readonly Uri Base = new Uri("http://127.0.0.1/oauth/");

        public Task<Uri> GetTemporaryCredentialsEndpointAsync() => Task.FromResult(new Uri(Base, "request_token"));

        public Task<Uri> GetAuthorizeEndpointAsync() => Task.FromResult(new Uri(Base, "authorize"));

        public Task<Uri> GetTokenCredentialsEndpointAsync() => Task.FromResult(new Uri(Base, "access_token"));
    }
}
