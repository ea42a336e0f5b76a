using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Axis.Web.Account;
using CameraCompanion.Sites;
using CameraCompanion.Sites.InternetSites;
using CameraCompanion.SignIn.SolmeBex.UserAccount.Private;
using Axis.Web;
using Axis.Web.OAuth;
using Axis.Web.WebService;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.SignIn.SolmeBex.OAuth;
using CameraCompanion.SignIn.SolmeBex.OAuth.Private;
using CameraCompanion.SignIn.SolmeBex.Private;
using CloudStandIn;
using Common.Settings;
using Xunit;
using OAuthCredentials = CameraCompanion.SignIn.SolmeBex.OAuth.OAuthCredentials;

namespace ObbeVia.Tests
{
    public class SignInTests
    {
        private static readonly Uri Callback = new Uri("https://www.vendor.example/");

        [Fact]
        public async Task Signing_in_keeps_the_token_a_new_sign_in_replaces_it_and_signing_out_clears_it()
        {
            var oauth = new OAuthService();
            var endpoints = Endpoints();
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
        public async Task A_callback_without_a_verifier_the_sign_in_page_issued_gets_no_token()
        {
            var oauth = new OAuthService();
            var client = new ClientCredentialsService();
            var temporary = await oauth.AcquireTemporaryCredentialsAsync(new Uri("http://127.0.0.1/t"), client.GetClientCredentials(), Callback);

            var result = new VerifierParser(new UrlService()).Parse(new Uri(Callback, "?oauth_token=" + temporary.Token));

            Assert.False(result.IsSuccessful);
            await Assert.ThrowsAsync<AxisWebException>(() => oauth.AcquireTokenCredentialsAsync(
                new Uri("http://127.0.0.1/a"), client.GetClientCredentials(), temporary, result.Verifier));
            await Assert.ThrowsAsync<AxisWebException>(() => oauth.AcquireTokenCredentialsAsync(
                new Uri("http://127.0.0.1/a"), client.GetClientCredentials(), temporary, "v1"));
        }

        [Fact]
        public async Task The_account_shows_while_signed_in_and_signing_out_clears_the_token_and_the_internet_sites()
        {
            var client = new ClientCredentialsService();
            var tokens = new TokenCredentialsService(new TokenSetting(), new StringProtector(), client);
            tokens.StoreCredentials(await SignInAsync(new OAuthService(), Endpoints(), client));
            var users = new UserService(new UserClient(), tokens);
            Assert.Equal("owner@localhost", (await users.GetUserAccountInfoAsync(CancellationToken.None)).Email);

            var sites = new SiteList { Sites = { new Site("Home", Guid.NewGuid(), null, null), new Site("Shop", Guid.NewGuid(), "cloud-1", 1) } };
            var downloads = new Downloads();
            var signOut = new SignOutService(sites, downloads, tokens);
            var signInPageShown = false;
            signOut.ShowSignInPageAction = () => signInPageShown = true;
            signOut.SignOut();

            Assert.True(downloads.Cancelled && signInPageShown && !tokens.HasCredentials);
            Assert.Equal(new[] { "Home" }, sites.Sites.Select(s => s.Name));
            Assert.Equal(string.Empty, (await users.GetUserAccountInfoAsync(CancellationToken.None)).Email);
        }

        internal static async Task<TokenCredentials> SignInAsync(IOAuthService oauth, IAxisOAuthEndpointsService endpoints, ClientCredentialsService client)
        {
            var temporary = await oauth.AcquireTemporaryCredentialsAsync(
                await endpoints.GetTemporaryCredentialsEndpointAsync(), client.GetClientCredentials(), Callback);

            // The sign-in page sends the browser back to the callback with the verifier.
            var result = new VerifierParser(new UrlService()).Parse(await FollowAsync(new Uri(await endpoints.GetAuthorizeEndpointAsync() + "?oauth_token=" + temporary.Token)));

            return await oauth.AcquireTokenCredentialsAsync(
                await endpoints.GetTokenCredentialsEndpointAsync(), client.GetClientCredentials(), temporary, result.Verifier);
        }

        /// <summary>The OAuth endpoints under a cloud stand-in started once for the tests (the web-service setting pointing at it).</summary>
        internal static IAxisOAuthEndpointsService Endpoints() => new AxisOAuthEndpointsService(new Hosts(Page.Value.BaseAddress));

        /// <summary>What the browser does with an address: one plain request, whose redirect names where it goes next.</summary>
        internal static async Task<Uri> FollowAsync(Uri address)
        {
            using (var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
            using (var response = await http.GetAsync(address))
            {
                return response.Headers.Location ?? throw new HttpRequestException(response.StatusCode.ToString());
            }
        }

        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static readonly Lazy<CloudServer> Page = new Lazy<CloudServer>(() =>
        {
            var server = new CloudServer(FreePort());
            server.Start();
            return server;
        });

        /// <summary>The program's web-service setting, pointed at a cloud stand-in.</summary>
        internal sealed class Hosts : IAxisWebServiceHostsService
        {
            private readonly string rest;

            public Hosts(string rest) => this.rest = rest;

            public IEnumerable<Uri> GetAxisWebServiceHosts() => new[] { new Uri(rest) };

            public Uri GetAxisSoapWebServiceHost() => new Uri(rest);

            public string GetAxisRestWebServiceHost() => rest;
        }

        /// <summary>The stored token setting as the settings file keeps it.</summary>
        internal sealed class TokenSetting : ITokenCredentialsSetting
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
        /// <summary>The site list as far as sign-out uses it (its setting-backed service is not built yet).</summary>
        private sealed class SiteList : ISiteListSettingService
        {
            public event EventHandler<EventArgs> SiteNameChanged { add { } remove { } }

            public Site CurrentSite { get; set; }

            public List<Site> Sites { get; } = new List<Site>();

            IEnumerable<Site> ISiteListSettingService.Sites => Sites;

            public void AddNewSite(Site newSite) => Sites.Add(newSite);

            public bool RemoveSite(string id) => RemoveSites(new[] { id });

            public bool RemoveSites(IEnumerable<string> siteIds) => Sites.RemoveAll(s => siteIds.Contains(s.Id.ToString())) > 0;

            public void RenameSite(Guid siteId, string newSiteName) => throw new NotSupportedException();

            public void SetInternetSiteInfo(Guid id, string internetId, long? internetVersion) => throw new NotSupportedException();
        }

        private sealed class Downloads : IInternetCameraDownloadService
        {
            public bool Cancelled { get; private set; }

            public Task DownloadAsync() => Task.CompletedTask;

            public Task UpdateAsync() => Task.CompletedTask;

            public void Cancel() => Cancelled = true;
        }
    }
}
