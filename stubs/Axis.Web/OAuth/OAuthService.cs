// Stand-in for the maker's Axis.Web OAuth library: a plain in-process sign-in authority. It hands out
// request tokens naming the callback, and swaps a request token it issued, with the verifier that the
// sign-in page (the cloud stand-in's /oauth/authorize) issued for it, for an access token of the
// verifier's account once. No real account is checked and no outside server is called.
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
            var credentials = new TemporaryCredentials(SignInTokens.Issue("request", (callback ?? throw new AxisWebException("No callback address.")).AbsoluteUri, NewToken()), NewToken());
            Issued[credentials.Token] = callback;
            return Task.FromResult(credentials);
        }

        public Task<TokenCredentials> AcquireTokenCredentialsAsync(Uri endpoint, ClientCredentials clientCredentials, TemporaryCredentials temporaryCredentials, string verifier)
        {
            Check(endpoint, clientCredentials);
            var issuedFor = SignInTokens.Read("verifier", verifier);
            if (temporaryCredentials == null || issuedFor == null || issuedFor.Length != 2 || issuedFor[0] != temporaryCredentials.Token
                || !Issued.TryRemove(temporaryCredentials.Token, out _))
            {
                throw new AxisWebException("The request token or verifier is not valid.");
            }

            return Task.FromResult(new TokenCredentials(SignInTokens.Issue("access", issuedFor[1], NewToken()), NewToken(), clientCredentials));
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
