using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix;
using Axis.Vapix.Nvr;
using Axis.Vapix.Nvr.Storage;
using Axis.Vapix.Simulation;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration;
using CameraCompanion.Configuration.Private.Cameras.Private.RemoveCameras;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.DeviceConnection.Private;
using CameraCompanion.Devices.Storage.NetworkStorage;
using CameraCompanion.Devices.Storage.NetworkStorage.ListShares;
using CameraCompanion.Devices.Storage.Nvr.Private;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private;
using CameraCompanion.Devices.Storage.NetworkStorage.OneClickNas.Private;
using CameraCompanion.SecurityMode;
using Xunit;

namespace ObbeVia.Tests
{
    /// <summary>Storage jobs of the configuration page (issue 11): removing a camera from its one-click NAS.</summary>
    public class ConfigurationStorageTests
    {
        private const string Serial = "ACCC8E000011";

        private class UseHttp : Common.Settings.ApplicationSetting<bool>, IUseHttpSetting
        {
            public UseHttp() : base(false) { }
        }

        private class Store : Common.Settings.ISettingsService
        {
            public T ReadSetting<T>(Common.Settings.IReadSetting<T> setting, T defaultValue) => defaultValue;
            public void WriteSetting<T>(Common.Settings.IReadSetting<T> setting, T value) { }
        }

        /// <summary>The share the camera records to, as the camera's parameters would give it.</summary>
        private class ShareOf : INetworkShareCache
        {
            public Task<NetworkShareInfo> GetNetworkShareAsync(string serialNumber) =>
                Task.FromResult(new NetworkShareInfo("Recorder", "127.0.0.19", serialNumber, serialNumber.ToLowerInvariant(), null));
        }

        /// <summary>Removing a camera with its recordings deletes its storage device and its share on the recorder.</summary>
        [Fact]
        public async Task RemoveCameraWithRecordings_DeletesItsStorageOnTheRecorder()
        {
            SimulatedDevices.Reset();
            var recorder = new VapixDevice("127.0.0.19", 80, new NetworkCredential("root", "pass"));
            var storage = new StorageClient();
            await storage.CreateStorageDeviceAsync(recorder, Serial, "Door", CancellationToken.None);
            await storage.AddShareAsync(recorder, Serial, "Door", "secret", 1000, CancellationToken.None);
            var connections = new DeviceConnectionInfoCache();
            connections.AddOrUpdate(new DeviceConnectionInfo("ACCC8E000099", "127.0.0.19", new SecurityModeInfo(80, 443, SecurityModePolicies.Http)));
            var useHttp = new UseHttp();
            useHttp.SetSettingsService(new Store());
            var converter = new ToVapixDeviceConverter(null, null, useHttp);
            var nas = new NasService(new NvrApi(null, null, new NvrStorageService(storage, converter, null, null), null, null, null, null, connections));
            var remover = new NasSettingsRemover(new ShareOf(), nas);
            var camera = new Camera(CameraId.NewId(), "Door", Serial, new NetworkCredential("root", "pass"), 0);

            Assert.True(await remover.ExecuteAsync(camera, new RemoveCameraOptions(true, true, new NetworkCredential("root", "pass")), CancellationToken.None));

            var state = SimulatedRecorder.Of(recorder);
            Assert.DoesNotContain(state.StorageDevices, d => d.MacAddress == Serial);
            Assert.Empty(state.Shares);
        }
    }
}
