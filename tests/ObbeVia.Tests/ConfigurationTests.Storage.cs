using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix;
using Axis.Vapix.Nvr;
using Axis.Vapix.Nvr.Storage;
using Axis.Vapix.Shares;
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
using CameraCompanion.Devices;
using CameraCompanion.Devices.Private;
using CameraCompanion.Devices.Storage.NetworkStorage.ListShares.Private;
using CameraCompanion.Devices.Storage.NetworkStorage.Private;
using CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private;
using CameraCompanion.SecurityMode;
using Xunit;

namespace ObbeVia.Tests
{
    /// <summary>Storage jobs of the configuration page: removing a camera from its one-click NAS.</summary>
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

        /// <summary>
        /// The add-share wizard's share page (its view model needs WPF, which mono lacks) through what it calls:
        /// the recorder's shares are listed and the camera tests the chosen one.
        /// </summary>
        [Fact]
        public async Task ShareSelection_ListsTheRecorderShares_AndTheCameraTestsTheChosenOne()
        {
            SimulatedDevices.Reset();
            await new StorageClient().AddShareAsync(new VapixDevice("127.0.0.19", 80, new NetworkCredential("root", "pass")), Serial, "Door", "secret", 1000, CancellationToken.None);
            var useHttp = new UseHttp();
            useHttp.SetSettingsService(new Store());
            var connections = new DeviceConnectionInfoCache();
            connections.AddOrUpdate(new DeviceConnectionInfo("ACCC8E000099", "127.0.0.19", new SecurityModeInfo(80, 443, SecurityModePolicies.Http)));
            connections.AddOrUpdate(new DeviceConnectionInfo(Serial, "127.0.0.11", new SecurityModeInfo(80, 443, SecurityModePolicies.Http)));
            var provider = new ConnectionInfoProvider(connections, new DeviceConnectionInfoConverter(null, null, null));
            var converter = new ToVapixDeviceConverter(new Lazy<IConnectionInfoProvider>(() => provider), null, useHttp);
            var lister = new ListSharesClient(connections, new DeviceFactory(connections, null, null, (s, c) => new Device(s, c)), new CameraCompanion.Wrappers.Vapix.Nvr.Storage.Private.NvrStorageClientWrapper(new StorageClient(), converter));
            var tester = new NetworkShareTester(new NetworkShareService(new ShareClient(), converter, null, null));
            var camera = new Device(Serial, new NetworkCredential("root", "pass"));

            var share = Assert.Single(await lister.ListSharesAsync("127.0.0.19", "root", "pass"));

            Assert.Equal(Serial, share);
            Assert.Equal(NetworkShareStatus.Ok, await tester.TestShareAsync(new NetworkShareInfo("Recorder", "127.0.0.19", share, Serial.ToLowerInvariant(), "secret"), camera, CancellationToken.None));
            Assert.Equal(NetworkShareStatus.MountError, await tester.TestShareAsync(new NetworkShareInfo("Recorder", "127.0.0.19", share, "root", "pass"), camera, CancellationToken.None));
        }
    }
}
