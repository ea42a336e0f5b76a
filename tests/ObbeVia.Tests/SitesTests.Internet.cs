using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Axis.Web;
using Axis.Web.OAuth;
using Axis.Web.Sites.Rest;
using Axis.Web.WebService;
using CameraCompanion.Cameras;
using CameraCompanion.NonCameraDevices;
using CameraCompanion.SecurityMode;
using CameraCompanion.SignIn.SolmeBex.Private;
using CameraCompanion.Sites;
using CameraCompanion.Sites.InternetSites.Models;
using CameraCompanion.Sites.InternetSites.Private;
using CameraCompanion.Sites.Private;
using CameraCompanion.Sites.Private.NorraRia;
using CloudStandIn;
using Xunit;

namespace ObbeVia.Tests
{
    public class InternetSitesTests
    {
        // An access token the sign-in stand-in issued (the site list refuses any other).
        private static readonly TokenCredentials Token = Task.Run(() => SignInTests.SignInAsync(new OAuthService(), SignInTests.Endpoints(), new ClientCredentialsService())).GetAwaiter().GetResult();

        [Fact]
        public async Task A_site_added_to_the_cloud_from_one_computer_is_listed_with_its_cameras_on_another()
        {
            using (var server = Start(out var cloud))
            {
                var camera = new StoredCamera(CameraId.NewId(), "Entrance", "127.0.0.11", 80, new HttpsConfiguration(443, true), "ACCC8E000001", 0);
                var added = await cloud.AddSiteAsync(new Site("Shop", Guid.NewGuid(), null, null), new[] { camera },
                    Enumerable.Empty<NonCameraDevice>(), new[] { new CertificateInfo("ACCC8E000001", "AB12") }, Token, CancellationToken.None);

                var (list, sites, sync) = OtherComputer(cloud);
                await sync.SynchronizeSiteListAsync(Token, CancellationToken.None);

                var site = Assert.Single(list.Sites);
                Assert.Equal(("Shop", added.InternetId, (long?)1), (site.Name, site.InternetId, site.InternetVersion));
                var internetSite = await cloud.GetSiteAsync(site, Token, CancellationToken.None);
                var internetCamera = Assert.Single(internetSite.Cameras);
                Assert.Equal(("ACCC8E000001", "127.0.0.11", true), (internetCamera.SerialNumber, internetCamera.ManualAddress, internetCamera.HttpsConfiguration.IsConfigured));
                Assert.Equal("AB12", Assert.Single(internetSite.Certificates).Thumbprint);

                Assert.Equal(2, await cloud.ReplaceSiteAsync(site, new[] { camera, camera }, Enumerable.Empty<NonCameraDevice>(), Enumerable.Empty<CertificateInfo>(), Token, CancellationToken.None));
                Assert.Equal(2, (await cloud.GetSiteAsync(site, Token, CancellationToken.None)).Cameras.Count());
            }
        }

        [Fact]
        public async Task Adding_a_site_whose_name_the_cloud_has_throws_with_the_cloud_sites()
        {
            using (var server = Start(out var cloud))
            {
                var shop = new Site("Shop", Guid.NewGuid(), null, null);
                await cloud.AddSiteAsync(shop, Enumerable.Empty<StoredCamera>(), Enumerable.Empty<NonCameraDevice>(), Enumerable.Empty<CertificateInfo>(), Token, CancellationToken.None);

                var e = await Assert.ThrowsAsync<ExistingSiteException>(() => cloud.AddSiteAsync(shop, Enumerable.Empty<StoredCamera>(),
                    Enumerable.Empty<NonCameraDevice>(), Enumerable.Empty<CertificateInfo>(), Token, CancellationToken.None));
                Assert.Equal("Shop", Assert.Single(e.ExistingSites).Name);
                // A token the sign-in stand-in never issued is refused.
                await Assert.ThrowsAsync<InvalidCredentialsWebException>(() => cloud.ListSitesAsync(new TokenCredentials(Guid.NewGuid().ToString("N"), "secret", null), CancellationToken.None));
            }
        }

        [Fact]
        public async Task The_list_sync_renames_and_drops_cloud_sites_but_keeps_folder_sites()
        {
            using (var server = Start(out var cloud))
            {
                var added = await cloud.AddSiteAsync(new Site("Shop", Guid.NewGuid(), null, null), Enumerable.Empty<StoredCamera>(),
                    Enumerable.Empty<NonCameraDevice>(), Enumerable.Empty<CertificateInfo>(), Token, CancellationToken.None);
                var (list, sites, sync) = OtherComputer(cloud);
                sites.AddNewSite("Shop old name", added.InternetId, 1);
                sites.AddNewSite("Gone", "removed-in-cloud", 3);
                list.CurrentSite = sites.AddNewSite("Folder site", "folder-id");

                await sync.SynchronizeSiteListAsync(Token, CancellationToken.None);

                Assert.Equal(new[] { "Shop", "Folder site" }, list.Sites.Select(s => s.Name));
            }
        }

        [Fact]
        public void An_srv_reply_with_an_ipv6_address_before_the_ipv4_one_gives_the_ipv4_address_of_its_target()
        {
            byte[] Name(string name) => name.Split('.').SelectMany(label => new[] { (byte)label.Length }.Concat(label.Select(c => (byte)c))).Concat(new byte[] { 0 }).ToArray();
            var target = Name("cam.example");
            var reply = new byte[] { 0, 1, 0x81, 0x80, 0, 1, 0, 1, 0, 0, 0, 2 }
                .Concat(Name("_http._tcp.cam.example")).Concat(new byte[] { 0, 33, 0, 1 })
                .Concat(Name("_http._tcp.cam.example")).Concat(new byte[] { 0, 33, 0, 1, 0, 0, 0, 60, 0, (byte)(6 + target.Length), 0, 0, 0, 0, 0x1F, 0x90 }).Concat(target)
                .Concat(target).Concat(new byte[] { 0, 28, 0, 1, 0, 0, 0, 60, 0, 16, 0x20, 0x01, 0x0D, 0xB8, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 1 })
                .Concat(target).Concat(new byte[] { 0, 1, 0, 1, 0, 0, 0, 60, 0, 4, 10, 0, 0, 5 });

            var record = new CameraCompanion.Sites.InternetSites.Private.Srv.Private.RecordDataReader().ParseData(reply);

            Assert.Equal(8080, record.Answer.Port);
            Assert.Equal("10.0.0.5", record.AdditionalEntries.First(a => a.Domain == record.Answer.Target).Address.ToString());
        }

        private static CloudServer Start(out InternetSiteService cloud)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var server = new CloudServer(port);
            server.Start();
            cloud = new InternetSiteService(new SiteClient(new Hosts(server.BaseAddress)));
            return server;
        }

        private static (ConnectSiteListSettingService, ConnectSiteService, InternetSiteListSyncService) OtherComputer(InternetSiteService cloud)
        {
            var list = new ConnectSiteListSettingService();
            var sites = new ConnectSiteService(new DefaultName(), new SiteNameHelper(), list, null, null, null);
            return (list, sites, new InternetSiteListSyncService(cloud, sites, list));
        }

        private class DefaultName : Common.Settings.ProductSetting<string>, IDefaultSiteName
        {
            public DefaultName() : base("My site") { }
        }

        // The program's web-service setting, pointed at the stand-in's port.
        private class Hosts : IAxisWebServiceHostsService
        {
            private readonly string rest;

            public Hosts(string rest) => this.rest = rest;

            public IEnumerable<Uri> GetAxisWebServiceHosts() => new[] { new Uri(rest) };

            public Uri GetAxisSoapWebServiceHost() => new Uri(rest);

            public string GetAxisRestWebServiceHost() => rest;
        }
    }
}
