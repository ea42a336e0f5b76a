using System;
using System.Threading.Tasks;
using Axis.Web;
using Axis.Web.OAuth;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.SignIn.SolmeBex.OAuth;
using CameraCompanion.SignIn.SolmeBex.OAuth.Private;
using CameraCompanion.SignIn.SolmeBex.Private;
using Common.Settings;
using Xunit;

namespace ObbeVia.Tests
{
    public class SignInTests
    {
        private static readonly Uri Callback = new Uri("https://www.vendor.example/");

        [Fact]
        public async Task Signing_in_keeps_the_token_a_new_sign_in_replaces_it_and_signing_out_clears_it()
        {
            var oauth = new OAuthService();
            var endpoints = new AxisOAuthEndpointsService();
            var client = new ClientCredentialsService();
            var tokens = new TokenCredentialsService(new TokenSetting(), new StringProtector(), client);

            var first = await SignInAsync(oauth, endpoints, client);
            tokens.StoreCredentials(first);
            Assert.True(tokens.HasCredentials);
            Assert.Equal(first.Token, tokens.GetCredentials().Token);

            var second = await SignInAsync(oauth, endpoints, client);
            tokens.StoreCredentials(second);
            Assert.Equal(second.Secret, tokens.GetCredentials().Secret);

            tokens.RemoveCredentials();
            Assert.False(tokens.HasCredentials);
            Assert.Null(tokens.GetCredentials());
        }

        [Fact]
        public async Task A_callback_without_verifier_gets_no_token()
        {
            var oauth = new OAuthService();
            var client = new ClientCredentialsService();
            var temporary = await oauth.AcquireTemporaryCredentialsAsync(new Uri("http://127.0.0.1/t"), client.GetClientCredentials(), Callback);

            var result = new VerifierParser(new UrlService()).Parse(new Uri(Callback, "?oauth_token=" + temporary.Token));

            Assert.False(result.IsSuccessful);
            await Assert.ThrowsAsync<AxisWebException>(() => oauth.AcquireTokenCredentialsAsync(
                new Uri("http://127.0.0.1/a"), client.GetClientCredentials(), temporary, result.Verifier));
        }

        private static async Task<TokenCredentials> SignInAsync(IOAuthService oauth, IAxisOAuthEndpointsService endpoints, ClientCredentialsService client)
        {
            var temporary = await oauth.AcquireTemporaryCredentialsAsync(
                await endpoints.GetTemporaryCredentialsEndpointAsync(), client.GetClientCredentials(), Callback);

            // The sign-in page sends the browser back to the callback with the verifier.
            var result = new VerifierParser(new UrlService()).Parse(new Uri(Callback, "?oauth_token=" + temporary.Token + "&oauth_verifier=v1"));

            return await oauth.AcquireTokenCredentialsAsync(
                await endpoints.GetTokenCredentialsEndpointAsync(), client.GetClientCredentials(), temporary, result.Verifier);
        }

        /// <summary>The stored token setting as the settings file keeps it.</summary>
        private sealed class TokenSetting : ITokenCredentialsSetting
        {
            public OAuthCredentials DefaultValue { get; } = new OAuthCredentials();

            public OAuthCredentials Value { get; set; } = new OAuthCredentials();

            public void WriteSetting()
            {
            }

            public void SetSettingsService(ISettingsService settingsService)
            {
            }
        }
    }
}
