// Stand-in for the maker's sign-in page (the OAuth authorize address under the program's web-service
// host): no account is asked for. A request token that the program's sign-in stand-in issued is sent
// back to the callback it names, with a verifier for this server's account (the e-mail it was started
// with); any other token is refused.
namespace CloudStandIn
{
    using System;
    using System.Net;
    using Axis.Web.OAuth;

    public sealed partial class CloudServer
    {
        private void Authorize(HttpListenerContext context)
        {
            var token = context.Request.QueryString["oauth_token"];
            var request = SignInTokens.Read("request", token);
            if (context.Request.HttpMethod != "GET" || request == null || !Uri.TryCreate(request[0], UriKind.Absolute, out var callback))
            {
                context.Response.StatusCode = 400;
            }
            else
            {
                var verifier = SignInTokens.Issue("verifier", token, self.Email);
                context.Response.Redirect(callback.AbsoluteUri + (callback.Query.Length == 0 ? "?" : "&")
                    + "oauth_token=" + Uri.EscapeDataString(token) + "&oauth_verifier=" + Uri.EscapeDataString(verifier));
            }

            context.Response.Close();
        }
    }
}
