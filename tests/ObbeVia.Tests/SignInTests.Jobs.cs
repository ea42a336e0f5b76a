using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Web.Account;
using Axis.Web.OAuth;
using Axis.Web.Sites.Rest;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.Private;
using CameraCompanion.NonCameraDevices;
using CameraCompanion.NonCameraDevices.Private;
using CameraCompanion.SecurityMode;
using CameraCompanion.SecurityMode.Private;
using CameraCompanion.Settings;
using CameraCompanion.SignIn.SolmeBex.OAuth.Private;
using CameraCompanion.SignIn.SolmeBex.Private;
using CameraCompanion.SignIn.SolmeBex.UserAccount.Private;
using CameraCompanion.Sites;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Sites.InternetSites.Private;
using CameraCompanion.Sites.Private;
using CloudStandIn;
using Common.Settings;
using Xunit;

namespace ObbeVia.Tests
{
    /// <summary>Signing in to the account, and the account's internet sites.</summary>
    public class SignInJobTests
    {
        private readonly Dictionary<object, object> stored = new Dictionary<object, object>();

        [Fact]
        public async Task Signing_in_through_the_sign_in_page_reads_the_account_the_page_signed_in()
        {
            using (var cloud = new CloudServer(SignInTests.FreePort(), "someone@example.test"))
            {
                cloud.Start();
                var client = new ClientCredentialsService();
                var setting = new SignInTests.TokenSetting();
                var tokens = new TokenCredentialsService(setting, new StringProtector(), client);

                // SignInViewModel does not load under Mono (its interface returns WPF Visibility): these are its steps,
                // with the browser following the sign-in page it is sent to.
                tokens.StoreCredentials(await SignInTests.SignInAsync(new OAuthService(), new AxisOAuthEndpointsService(new SignInTests.Hosts(cloud.BaseAddress)), client));

                // A new start reads the stored token; a token the sign-in did not issue is refused.
                var restarted = new TokenCredentialsService(setting, new StringProtector(), client);
                Assert.Equal("someone@example.test", (await new UserService(new UserClient(), restarted).GetUserAccountInfoAsync(CancellationToken.None)).Email);
                await Assert.ThrowsAsync<UserAccountWebException>(() => new UserClient().GetUserInfoAsync(
                    new TokenCredentials(Guid.NewGuid().ToString("N"), "secret", null), CancellationToken.None));
            }
        }

        [Fact]
        public async Task An_internet_site_is_renamed_in_the_cloud_and_removed_but_keeps_its_name_when_the_cloud_has_it()
        {
            using (var cloud = new CloudServer(SignInTests.FreePort()))
            {
                cloud.Start();
                var client = new ClientCredentialsService();
                var tokens = new TokenCredentialsService(new SignInTests.TokenSetting(), new StringProtector(), client);
                tokens.StoreCredentials(await SignInTests.SignInAsync(new OAuthService(), SignInTests.Endpoints(), client));
                var internetSites = new InternetSiteService(new SiteClient(new SignInTests.Hosts(cloud.BaseAddress)));
                foreach (var name in new[] { "Shop", "Yard" })
                {
                    await internetSites.AddSiteAsync(new Site(name, Guid.NewGuid(), null, null), Enumerable.Empty<StoredCamera>(), Enumerable.Empty<NonCameraDevice>(),
                        Enumerable.Empty<CertificateInfo>(), tokens.GetCredentials(), CancellationToken.None);
                }

                var list = new SiteListSettingService(In(new SiteList()), In(new CurrentSite()));
                var sites = new SiteService(new DefaultName(), new SiteNameHelper(), list, internetSites, tokens,
                    new CameraListSettingService(In(new CameraList()), new CamerasPerSiteLimitService(In(new CameraLimit()))),
                    new NonCameraDeviceSettingService(In(new NonCameraDeviceList()), null, null),
                    new CertificateListSettingsService(In(new CertificateInfoList()), new TrustedDeviceCertificateCache()), In(new SecureRemoteAccessDiscontinuedSetting()));
                await new InternetSiteListSyncService(internetSites, sites, list).SynchronizeSiteListAsync(tokens.GetCredentials(), CancellationToken.None);
                sites.CurrentSite = sites.Sites.Single(s => s.Name == "Shop");

                await sites.RenameSiteAsync("Shop 2");
                await sites.RenameSiteAsync("Yard");
                Assert.Equal("Shop 2", sites.CurrentSite.Name);

                // Deleting a site (DeleteSiteService) takes it out of the cloud, then out of the site service.
                var yard = sites.Sites.Single(s => s.Name == "Yard");
                await internetSites.RemoveSiteAsync(yard, tokens.GetCredentials(), CancellationToken.None);
                Assert.True(await sites.RemoveSiteAsync(yard.Id.ToString()));

                Assert.Equal(new[] { "Shop 2" }, sites.Sites.Select(s => s.Name));
                Assert.Equal(new[] { "Shop 2" }, (await internetSites.ListSitesAsync(tokens.GetCredentials(), CancellationToken.None)).Select(s => s.Name));
            }
        }

        private T In<T>(T setting) where T : ISetting
        {
            setting.SetSettingsService(new Store(stored));
            return setting;
        }

        private sealed class Store : ISettingsService
        {
            private readonly Dictionary<object, object> values;
            public Store(Dictionary<object, object> values) => this.values = values;
            public T ReadSetting<T>(IReadSetting<T> setting, T defaultValue) => values.TryGetValue(setting, out var v) ? (T)v : defaultValue;
            public void WriteSetting<T>(IReadSetting<T> setting, T value) => values[setting] = value;
        }

        private sealed class DefaultName : ProductSetting<string>, IDefaultSiteName
        {
            public DefaultName() : base("My site") { }
        }
    }
}
