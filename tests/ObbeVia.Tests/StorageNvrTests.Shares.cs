using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.Nvr.Info;
using Axis.Vapix.Recordings;
using Axis.Vapix.Simulation;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Nvr.Authentication.Private;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.ProductInfo.Private;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private;
using CameraCompanion.Devices.Storage.NetworkStorage.OneClickNas;
using CameraCompanion.Devices.Storage.NetworkStorage.OneClickNas.Private;
using CameraCompanion.Devices.DeviceConnection.Private;
using CameraCompanion.SecurityMode;
using CameraCompanion.Settings;
using CameraCompanion.Wrappers.Vapix.Nvr.Info.Private;
using Common.Net;
using Common.Settings;
using Xunit;

namespace ObbeVia.Tests
{
    /// <summary>One-click NAS jobs: the recorder as an auto-configurable NAS for network shares.</summary>
    public class StorageNvrSharesTests
    {
        private class Version : IProductVersion
        {
            public string Value => "1.0";
        }

        private class Store : ISettingsService
        {
            public T ReadSetting<T>(IReadSetting<T> setting, T defaultValue) => defaultValue;

            public void WriteSetting<T>(IReadSetting<T> setting, T value) { }
        }

        private class UseHttp : ApplicationSetting<bool>, IUseHttpSetting
        {
            public UseHttp() : base(false) { }
        }

        private static NasService CreateNasService() =>
            new NasService(new NvrApi(
                new DeviceBrandClient(new BasicAuthenticationWebTaskClient(new BasicAuthenticationHttpTaskClient(new UserAgentConfiguration(new Version()))), null),
                new NvrAuthenticationClient(new RecordingClient(), new NvrInfoClientWrapper(new InfoClient(), null, null), null),
                null, null, null, new NvrHostAddressResolver(null), new SecurityModeService(null, null, null), null));

        /// <summary>Answers the brand query of one device on a free loopback port.</summary>
        private sealed class BrandServer : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();

            public BrandServer(string productType)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                Address = "127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                listener.Prefixes.Add($"http://{Address}/axis-cgi/");
                listener.Start();
                listener.BeginGetContext(result =>
                {
                    var context = listener.EndGetContext(result);
                    var body = System.Text.Encoding.UTF8.GetBytes(
                        "{\"Brand\":{\"Brand\":\"B\",\"ProdFullName\":\"F\",\"ProdShortName\":\"S\",\"ProdNbr\":\"N\",\"ProdType\":\"" + productType + "\"}}");
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }, null);
            }

            public string Address { get; }

            public void Dispose() => listener.Close();
        }

        [Fact]
        public async Task ShareHost_IsAutoConfigurable_OnlyWhenItIsARecorder()
        {
            var nas = CreateNasService();

            using (var recorder = new BrandServer("Network Video Recorder"))
            using (var camera = new BrandServer("Network Camera"))
            {
                Assert.True(await nas.IsAutoConfigurableNasAsync(recorder.Address, CancellationToken.None));
                Assert.False(await nas.IsAutoConfigurableNasAsync(camera.Address, CancellationToken.None));
            }
        }

        [Fact]
        public async Task NasCredentials_AreValidatedOnTheRecorder()
        {
            SimulatedDevices.Reset();
            var nas = CreateNasService();

            Assert.Equal(NasCommunicationResult.Ok, await nas.ValidateCredentialsAsync(new NetworkCredential("root", "pass"), "127.0.0.19", CancellationToken.None));
            Assert.Equal(NasCommunicationResult.AuthenticationError, await nas.ValidateCredentialsAsync(new NetworkCredential("root", "wrong"), "127.0.0.19", CancellationToken.None));
        }

        [Fact]
        public async Task WrongRecorderPassword_IsReportedAsInvalidCredentials()
        {
            // The connectivity check catches the recorder exceptions the call wrapper throws (one hierarchy).
            SimulatedDevices.Reset();
            var cache = new DeviceConnectionInfoCache();
            cache.AddOrUpdate(new DeviceConnectionInfo("ACCC8E000099", "127.0.0.19", new SecurityModeInfo(80, 443, SecurityModePolicies.Http)));
            var useHttp = new UseHttp();
            useHttp.SetSettingsService(new Store());
            var converter = new ToVapixDeviceConverter(new Lazy<IConnectionInfoProvider>(() => new ConnectionInfoProvider(cache, new DeviceConnectionInfoConverter(null, null, null))), null, useHttp);
            var connectivity = new ConnectivityService(null, null, new NvrAuthenticationClient(new RecordingClient(), new NvrInfoClientWrapper(new InfoClient(), converter, null), converter), null, null, null, null);

            Assert.Equal(ConnectivityResult.Ok, await connectivity.CheckConnectivityAsync(ProductType.PritaRo, new Device("ACCC8E000099", new NetworkCredential("root", "pass")), CancellationToken.None));
            Assert.Equal(ConnectivityResult.InvalidCredentials, await connectivity.CheckConnectivityAsync(ProductType.PritaRo, new Device("ACCC8E000099", new NetworkCredential("root", "wrong")), CancellationToken.None));
        }
    }
}
