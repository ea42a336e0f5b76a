using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix;
using Axis.Vapix.Disks;
using Axis.Vapix.Shares;
using Axis.Vapix.Simulation;
using Axis.Web.FirmwareLegacy;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Configuration.Operations;
using CameraCompanion.Configuration.Private;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Firmware;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Devices.Storage.Private;
using CameraCompanion.Devices.Storage.Private.Configuration.SDCard.Encryption;
using Telvonex.Firmware.FirmwareInfo;
using Telvonex.Firmware.FirmwareInfo.Private;
using Xunit;

namespace ObbeVia.Tests
{
    public class ConfigurationTests
    {
        private static readonly CancellationToken None = CancellationToken.None;

        private static VapixDevice Admin(string address) => new VapixDevice(address, 80, new NetworkCredential("root", "pass"));

        [Fact]
        public async Task ConfigurationLock_SecondRunOnACameraWaitsUntilTheFirstEnds()
        {
            var locker = new ConfigurationLocker<string>();
            var first = await locker.LockAsync("camera-1");

            // A device-wide run takes every camera's key, so it waits for the camera still being configured.
            var second = locker.LockAsync(new[] { "camera-1", "camera-2" });
            var other = locker.LockAsync("camera-3");
            await Task.Delay(50);
            Assert.False(second.IsCompleted);
            Assert.True(other.IsCompleted);

            first.Dispose();
            (await second).Dispose();
            (await other).Dispose();
        }

        [Fact]
        public async Task SynchronizeOperation_DevicesContinueOnlyWhenAllListedHaveArrived()
        {
            var operation = new SynchronizeOperation(new[] { "A", "B", "A" });
            var a = operation.RunAsync(new Device("A", null));
            var stranger = operation.RunAsync(new Device("X", null));
            await Task.Delay(20);
            Assert.False(a.IsCompleted);
            Assert.False(stranger.IsCompleted);

            await operation.RunAsync(new Device("B", null));
            await Task.WhenAll(a, stranger);
        }

        [Fact]
        public async Task SdCard_FormatToExt4AndEncrypt_OnTheSimulatedCamera()
        {
            SimulatedDevices.Reset();
            var client = new DiskClient();
            var camera = Admin("127.0.0.11");
            Disk sd = (await client.ListDisksAsync(camera, None)).Single(d => d.IsSDCard);
            Assert.True(sd.IsAssignableSDCard());
            Assert.True(sd.IsEncryptable());
            Assert.Equal(StorageStatus.SDCard, new LocalDeviceStorage(sd, true).StorageStatus);

            Assert.Contains((await client.GetCapabilitiesAsync(camera, sd.Id, None)).FileSystemCapabilities,
                            c => c.FileSystem == DiskFileSystem.Ext4 && c.RequiredFileSystemSupported);
            await client.FormatDiskAsync(camera, sd.Id, DiskFileSystem.EXT4, None);
            await client.EnableEncryptionAsync(camera, sd.Id, "secret", None);
            await Assert.ThrowsAsync<VapixProtocolException>(() => client.ChangeEncryptionPassphraseAsync(camera, sd.Id, "wrong", "new", None));

            sd = (await client.ListDisksAsync(camera, None)).Single(d => d.IsSDCard);
            var storage = new LocalDeviceStorage(sd, true);
            Assert.Equal(DiskFileSystem.Ext4, storage.FileSystem);
            Assert.True(sd.IsDiskEncrypted);
            Assert.True(storage.IsOk);
            Assert.Equal(sd.TotalSize, storage.FreeSizeInKB);

            // A viewer may list the disks but not format them.
            var viewerCamera = new VapixDevice("127.0.0.11", 80, new NetworkCredential("nobody", "x"));
            await Assert.ThrowsAsync<InvalidCredentialsException>(() => client.FormatDiskAsync(viewerCamera, sd.Id, DiskFileSystem.Ext4, None));
        }

        [Fact]
        public async Task NetworkShare_WithTheShareUserTheRecorderMade_BindsAndMounts()
        {
            SimulatedDevices.Reset();
            var shares = new ShareClient();
            var camera = Admin("127.0.0.12");
            var share = await new Axis.Vapix.Nvr.Storage.StorageClient().AddShareAsync(Admin("127.0.0.19"), "ACCC8E000012", "Door", "secret", 1000, None);

            Assert.False((await shares.TestNetworkStorageAsync(camera, "ACC_Share", "127.0.0.19", share.SharePath, "root", "pass", None)).Passed);
            Assert.True((await shares.TestNetworkStorageAsync(camera, "ACC_Share", "127.0.0.19", share.SharePath, share.UserName, "secret", None)).Passed);

            string shareId = await shares.AddNetworkShareAsync(camera, "ACC_Share", "127.0.0.19", "ACCC8E000012", share.UserName, "secret", None);
            string diskId = await shares.BindNetworkShareAsync(camera, shareId, None, autoMount: true);
            await Assert.ThrowsAsync<VapixProtocolException>(() => shares.RemoveNetworkShareAsync(camera, shareId, None));

            Disk disk = (await new DiskClient().ListDisksAsync(camera, None)).Single(d => d.Id == diskId);
            var storage = new NetworkDeviceStorage("127.0.0.19", disk, true, "//127.0.0.19/share", true, "root", "share");
            Assert.True(storage.IsOk);
            Assert.Equal(StorageStatus.NetworkShare, storage.StorageStatus);
            Assert.True((await shares.ListNetworkSharesAsync(camera, None)).Single().IsBound);
        }

        [Fact]
        public async Task FirmwareFile_ReadWithPart001_MatchesTheCameraWithItsHardwareId()
        {
            SimulatedDevices.Reset();
            // Old format: the version in the JFFSID text, hardware ids in the 8 bytes 24 bytes before the end.
            var bytes = Encoding.ASCII.GetBytes("xx JFFSID=\"10.12.200\" xx".PadRight(0x300, '\0') + "9A1".PadRight(8, '\0') + new string('\0', 16));
            var path = Path.GetTempFileName();
            try
            {
                File.WriteAllBytes(path, bytes);
                FirmwareFileInfo file = await new FirmwareFileInfoReader(new FirmwareFileInfoService()).GetFirmwareFileInfoAsync(path, None);

                var matching = SimulatedDevices.All
                                               .Where(d => file.HardwareIds.Any(id => id.IsPrimaryIdEqual(new HardwareId(d.HardwareId))))
                                               .Select(d => new FirmwareUpgradeDevice(
                                                           new DeviceModelInfo(new Device(d.SerialNumber, null), d.Model, new FirmwareVersion(d.Firmware), ProductType.Camera),
                                                           new FirmwareInfo(file.FirmwareVersion, path)))
                                               .ToList();

                var device = Assert.Single(matching);
                Assert.Equal("ACCC8E000011", device.Device.SerialNumber);
                Assert.Equal(path, device.LatestFirmwareVersion.DownloadFirmwarePath);
                Assert.True(FirmwareComparer.HasNewerFirmware(device.FirmwareVersion, device.LatestFirmwareVersion.Version));
                Assert.False(FirmwareComparer.HasNewerFirmware(new FirmwareVersion("10.12.200"), new FirmwareVersion("10.9.5")));
            }
            finally
            {
                File.Delete(path);
            }
        }
            private class UseHttp : Common.Settings.ApplicationSetting<bool>, CameraCompanion.Devices.DeviceConnection.IUseHttpSetting
        {
            public UseHttp() : base(false) => SetSettingsService(new Store());
        }

        private class Store : Common.Settings.ISettingsService
        {
            private readonly System.Collections.Generic.Dictionary<object, object> values = new System.Collections.Generic.Dictionary<object, object>();

            public T ReadSetting<T>(Common.Settings.IReadSetting<T> setting, T defaultValue) => values.TryGetValue(setting, out var v) ? (T)v : defaultValue;

            public void WriteSetting<T>(Common.Settings.IReadSetting<T> setting, T value) => values[setting] = value;
        }

        [Fact]
        public async Task FirmwareUpgrade_FileForCameraAndRecorder_UpgradesBothAndTheOtherCameraRefusesIt()
        {
            SimulatedDevices.Reset();
            var bytes = Encoding.ASCII.GetBytes("xx JFFSID=\"id-P1-10.12.300-4\" xx".PadRight(0x300, '\0') + "9A1:R01".PadRight(8, '\0') + new string('\0', 16));
            var path = Path.GetTempFileName();
            try
            {
                File.WriteAllBytes(path, bytes);
                FirmwareFileInfo file = await new FirmwareFileInfoReader(new FirmwareFileInfoService()).GetFirmwareFileInfoAsync(path, None);
                var cache = new CameraCompanion.Devices.DeviceConnection.Private.DeviceConnectionInfoCache();
                foreach (var d in SimulatedDevices.All)
                {
                    cache.AddOrUpdate(new CameraCompanion.Devices.DeviceConnection.DeviceConnectionInfo(d.SerialNumber, d.Address, new CameraCompanion.SecurityMode.SecurityModeInfo(80, 443, CameraCompanion.SecurityMode.SecurityModePolicies.Http)));
                }

                var converter = new CameraCompanion.Cameras.ToVapixDeviceConverter(
                    new Lazy<CameraCompanion.Devices.DeviceConnection.IConnectionInfoProvider>(() => new CameraCompanion.Devices.DeviceConnection.Private.ConnectionInfoProvider(cache, new CameraCompanion.Devices.DeviceConnection.Private.DeviceConnectionInfoConverter(null, null, null))),
                    null,
                    new UseHttp());
                var upgrade = new CameraCompanion.Wrappers.Vapix.FirmwareUpgrade.Private.FirmwareUpgradeClientWrapper(new Axis.Vapix.FirmwareUpgrade.FirmwareUpgradeClient(), converter);

                foreach (var d in new[] { "127.0.0.11", "127.0.0.12", "127.0.0.19" }.Select(SimulatedDevices.TryFind))
                {
                    using (var image = File.OpenRead(path))
                    {
                        bool fits = file.HardwareIds.Any(id => id.IsPrimaryIdEqual(new HardwareId(d.HardwareId)));
                        Assert.Equal(fits, await upgrade.StartFirmwareUpgradeAsync(new Device(d.SerialNumber, new NetworkCredential("root", "pass")), image, None));
                    }
                }

                Assert.Equal(file.FirmwareVersion, SimulatedDevices.TryFind("127.0.0.11").Firmware);
                Assert.Equal("10.12.300", SimulatedDevices.TryFind("127.0.0.19").Firmware);
                Assert.Equal(1, SimulatedDevices.TryFind("127.0.0.19").RestartCount);
                Assert.Equal("11.0.89", SimulatedDevices.TryFind("127.0.0.12").Firmware);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
