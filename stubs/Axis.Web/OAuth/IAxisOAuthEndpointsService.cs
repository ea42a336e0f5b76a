// Stand-in for the maker's Axis.Web OAuth library: where the OAuth 1.0a endpoints are.
namespace Axis.Web.OAuth
{
    using System;
    using System.Threading.Tasks;

    public interface IAxisOAuthEndpointsService
    {
        Task<Uri> GetTemporaryCredentialsEndpointAsync();

        Task<Uri> GetAuthorizeEndpointAsync();

        Task<Uri> GetTokenCredentialsEndpointAsync();
    }
}
