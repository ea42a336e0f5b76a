// Stand-in for the maker's Axis.Web OAuth library: the two token exchanges of OAuth 1.0a.
namespace Axis.Web.OAuth
{
    using System;
    using System.Threading.Tasks;

    public interface IOAuthService
    {
        Task<TemporaryCredentials> AcquireTemporaryCredentialsAsync(Uri endpoint, ClientCredentials clientCredentials, Uri callback);

        Task<TokenCredentials> AcquireTokenCredentialsAsync(Uri endpoint, ClientCredentials clientCredentials, TemporaryCredentials temporaryCredentials, string verifier);
    }
}
