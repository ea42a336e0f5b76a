using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.ApiDiscovery;
using Axis.Vapix.BasicDeviceInformation;
using Axis.Vapix.Nvr.ExternalDevice;
using Axis.Vapix.Nvr.Info;
using Axis.Vapix.Nvr.Storage;
using Axis.Vapix.Param;
using Axis.Vapix.Simulation;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Api.Private;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.DeviceConnection.Private;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage;
using CameraCompanion.Devices.Storage.Nvr.Private;
using CameraCompanion.SecurityMode;
using CameraCompanion.Settings;
using CameraCompanion.Wrappers.Vapix.BasicDeviceInformation.Private;
using CameraCompanion.Wrappers.Vapix.Param;
using Common.Settings;
using Xunit;
using ClientWrappers = CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers;

namespace ObbeVia.Tests
{
    /// <summary>Storage devices and shares of cameras on the simulated recorder, through the recorder storage service.</summary>
    public class StorageNvrServiceTests
    {
        private const string Camera = "ACCC8E000011";
        private static readonly Device Recorder = new Device("ACCC8E000099", new NetworkCredential("root", "pass"));
        private static readonly SecurityModeInfo Modes = new SecurityModeInfo(80, 443, SecurityModePolicies.Http | SecurityModePolicies.Https);
        private static readonly CancellationToken None = CancellationToken.None;

        private class UseHttp : ApplicationSetting<bool>, IUseHttpSetting
        {
            public UseHttp() : base(false) { }
        }

        private class Store : ISettingsService
        {
            private readonly System.Collections.Generic.Dictionary<object, object> values = new System.Collections.Generic.Dictionary<object, object>();

            public T ReadSetting<T>(IReadSetting<T> setting, T defaultValue) => values.TryGetValue(setting, out var v) ? (T)v : defaultValue;

            public void WriteSetting<T>(IReadSetting<T> setting, T value) => values[setting] = value;
        }

        private static NvrStorageService Service()
        {
            var cache = new DeviceConnectionInfoCache();
            cache.AddOrUpdate(new DeviceConnectionInfo(Recorder.SerialNumber, "127.0.0.19", Modes));
            var provider = new ConnectionInfoProvider(cache, new DeviceConnectionInfoConverter(null, null, null));
            var useHttp = new UseHttp();
            useHttp.SetSettingsService(new Store());
            var converter = new ToVapixDeviceConverter(new Lazy<IConnectionInfoProvider>(() => provider), null, useHttp);
            var apis = new ApiService(new ApiDescriptionsRetriever(new ApiDiscoveryClient(), new ParamClientWrapper(new ParamClient(), converter), new InfoClient(),
                new BasicDeviceInformationClientWrapper(new BasicDeviceInformationClient(), converter)), converter);
            return new NvrStorageService(new StorageClient(), converter, apis, new ExternalDeviceClientV2());
        }

        [Fact]
        public async Task CameraRecordingToTheRecorder_IsAddedGivenAShareWithFreshPasswordAndRemoved()
        {
            SimulatedDevices.Reset();
            var service = Service();
            Assert.True(await service.CreateExternalDeviceAsync(Recorder, Camera, new NetworkCredential("tunnel", "first"), "127.0.0.11", None));
            Assert.Equal(Camera, Assert.Single(await service.ListStorageDevicesAsync(Recorder, None)).MacAddress);

            await service.AddShareAsync(Recorder, new NvrNetworkShareParameters(Camera, 1000, "cam", null, "secret"), None);
            var existing = await service.TryGetExistingShareAsync(Recorder, Camera);
            var renewed = await service.CreateUpdatedNvrNetworkShareAsync(Recorder, existing, None);
            Assert.NotEqual("secret", renewed.Password);

            // The same service answers callers of the client-wrapper interface, which work from connection info.
            ClientWrappers.INvrStorageService wrappers = service;
            var connection = new ConnectionInfo("127.0.0.19", Modes);
            Assert.Equal(1000u, Assert.Single(await wrappers.ListSharesAsync(connection, Recorder.Credentials, None)).QuotaSizeMB);
            Assert.True(await service.RemoveShareAsync(connection, Recorder.Credentials, Camera, None));
            Assert.True(await service.DeleteStorageDeviceAsync(Recorder, Camera, None));
            Assert.Empty(await wrappers.ListStorageDevicesAsync(connection, Recorder.Credentials, None));
        }

        [Fact]
        public async Task CameraAlreadyOnTheRecorder_IsNotCreatedTwice()
        {
            SimulatedDevices.Reset();
            var service = Service();
            Assert.True(await service.CreateStorageDeviceAsync(Recorder, Camera, None));
            Assert.False(await service.CreateStorageDeviceAsync(Recorder, Camera, None));
            Assert.Single(await service.ListStorageDevicesAsync(Recorder, None));
        }
    }
}
