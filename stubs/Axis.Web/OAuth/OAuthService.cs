// Stand-in for the maker's Axis.Web OAuth library: a plain in-process sign-in authority. It hands out
// request tokens and swaps a request token it issued, with a verifier, for a new access token once.
// No real account is checked and no outside server is called.
namespace Axis.Web.OAuth
{
    using System;
    using System.Collections.Concurrent;
    using System.Threading.Tasks;

    public partial class OAuthService : IOAuthService
    {
        private static readonly ConcurrentDictionary<string, Uri> Issued = new ConcurrentDictionary<string, Uri>();

        public Task<TemporaryCredentials> AcquireTemporaryCredentialsAsync(Uri endpoint, ClientCredentials clientCredentials, Uri callback)
        {
            Check(endpoint, clientCredentials);
            var credentials = new TemporaryCredentials(NewToken(), NewToken());
            Issued[credentials.Token] = callback ?? throw new AxisWebException("No callback address.");
            return Task.FromResult(credentials);
        }

        public Task<TokenCredentials> AcquireTokenCredentialsAsync(Uri endpoint, ClientCredentials clientCredentials, TemporaryCredentials temporaryCredentials, string verifier)
        {
            Check(endpoint, clientCredentials);
            if (temporaryCredentials == null || string.IsNullOrEmpty(verifier) || !Issued.TryRemove(temporaryCredentials.Token, out _))
            {
                throw new AxisWebException("The request token or verifier is not valid.");
            }

            var token = new TokenCredentials(NewToken(), NewToken(), clientCredentials);
            AccessTokens[token.Token] = true;
            return Task.FromResult(token);
        }

        private static void Check(Uri endpoint, ClientCredentials clientCredentials)
        {
            if (endpoint == null || clientCredentials == null || string.IsNullOrEmpty(clientCredentials.Identifier))
            {
                throw new AxisWebException("No endpoint or client credentials.");
            }
        }

        private static string NewToken() => Guid.NewGuid().ToString("N");
    }
}
