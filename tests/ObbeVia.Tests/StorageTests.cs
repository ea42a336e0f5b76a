using System;
using System.Linq;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix;
using Axis.Vapix.Disks;
using Axis.Vapix.Nvr.Storage;
using Axis.Vapix.Simulation;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Devices.Storage.SDCard.Private;
using CameraCompanion.Devices.DeviceConnection.Private;
using CameraCompanion.Devices.Storage.Private.Configuration.SDCard.Encryption;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private;
using CameraCompanion.Devices.Storage.Private;
using CameraCompanion.Properties;
using CameraCompanion.SecurityMode;
using CameraCompanion.Settings;
using CameraCompanion.Wrappers.Vapix.Disks.Private;
using Common.Settings;
using Xunit;

namespace ObbeVia.Tests
{
    /// <summary>Storage: which storage a camera records to, and how it is shown.</summary>
    public class StorageTests
    {
        private class Store : ISettingsService
        {
            private readonly System.Collections.Generic.Dictionary<object, object> values = new System.Collections.Generic.Dictionary<object, object>();

            public T ReadSetting<T>(IReadSetting<T> setting, T defaultValue) => values.TryGetValue(setting, out var v) ? (T)v : defaultValue;

            public void WriteSetting<T>(IReadSetting<T> setting, T value) => values[setting] = value;
        }

        private class UseHttp : ApplicationSetting<bool>, IUseHttpSetting
        {
            public UseHttp() : base(false) { }
        }

        /// <summary>The program's disk wrapper on the simulated camera 127.0.0.11 (only what disk changes use).</summary>
        private static DiskClientWrapper Disks()
        {
            var cache = new DeviceConnectionInfoCache();
            cache.AddOrUpdate(new DeviceConnectionInfo("ACCC8E000011", "127.0.0.11", new SecurityModeInfo(80, 443, SecurityModePolicies.Http)));
            var useHttp = new UseHttp();
            useHttp.SetSettingsService(new Store());
            var converter = new ToVapixDeviceConverter(new Lazy<IConnectionInfoProvider>(() => new ConnectionInfoProvider(cache, new DeviceConnectionInfoConverter(null, null, null))), null, useHttp);
            return new DiskClientWrapper(new DiskClient(), null, converter, null, null, null, null);
        }

        /// <summary>
        /// Turning SD card encryption on and off through the program's encryption service: the card
        /// is encrypted with the device (site) password, formatted and mounted again each time.
        /// </summary>
        [Fact]
        public async Task SdCardEncryption_OnThenOff_UsesTheDevicePasswordAndRemountsTheCard()
        {
            SimulatedDevices.Reset();
            var camera = SimulatedDevices.TryFind("127.0.0.11");
            var sd = SimulatedDisks.Of(camera).First(d => d.Encryptable);
            var service = new SDCardEncryptionService(Disks());
            var device = new Device("ACCC8E000011", new NetworkCredential("root", "pass"));

            await service.EnableSDCardEncryptionAsync(device, sd.Id, CancellationToken.None);
            Assert.True(sd.EncryptionEnabled);
            Assert.Equal("pass", sd.Passphrase);
            Assert.Equal(DiskStatus.Mounted, sd.Status);
            Assert.Equal(DiskFileSystem.Ext4, sd.FileSystem);

            await service.DisableSDCardEncryptionAsync(device, sd.Id, CancellationToken.None);
            Assert.False(sd.EncryptionEnabled);
            Assert.Equal(DiskStatus.Mounted, sd.Status);
        }

        /// <summary>The age of the oldest recording is rounded to the largest unit that gives at least two.</summary>
        [Fact]
        public void OldestRecordingAge_IsRoundedToTheLargestUnitOfAtLeastTwo()
        {
            var helper = new OldestRecordingHelper(new Common.SystemServices.TimeSource());
            var now = DateTime.UtcNow;

            Assert.Equal(string.Format(Resources.OldestRecordingHelper_Days, 2), helper.GetOldestRecordingString(now.AddDays(-1.5)));
            Assert.Equal(string.Format(Resources.OldestRecordingHelper_Hours, 34), helper.GetOldestRecordingString(now.AddDays(-1.4)));
            Assert.Equal(Resources.OldestRecordingHelper_NotApplicable, helper.GetOldestRecordingString(now.AddHours(1)));
            Assert.Equal(Resources.OldestRecordingHelper_NotApplicable, helper.GetOldestRecordingString(null));
        }
        private static Disk Card(string id, DiskStatus status) => new Disk(id, id, 1000, 1000, 0, 0, CleanupPolicy.None, status, false, false, false,
                                                                        DiskFileSystem.Ext4, "SD_DISK", default(RequiredFileSystem), false, true);

        /// <summary>
        /// Cameras not yet on a card go to the cards the program can repair first, then to the
        /// least used ones, until every card holds the maximum; the rest stay unassigned.
        /// </summary>
        [Fact]
        public void SdCardAssignment_FillsRepairableCardsFirstUpToTheLimit()
        {
            var cameras = Enumerable.Range(0, 5).Select(i => new Camera(CameraId.NewId(), "View " + i, "ACCC8E000013", null, (uint)i)).ToList();
            var failed = new List<Camera> { cameras[0] };
            var ok = new List<Camera>();
            var configurations = new Dictionary<StorageConfiguration, IList<Camera>>
            {
                [new StorageConfiguration(Card("SD_DISK", DiskStatus.Failed), false)] = failed,
                [new StorageConfiguration(Card("SD_DISK2", DiskStatus.Mounted), false)] = ok,
            };

            new SDCardAssignmentService(null, null).AssignSDCards(configurations, cameras, 2);

            Assert.Equal(new[] { cameras[1], cameras[2] }, ok);
            Assert.Equal(new[] { cameras[0], cameras[3] }, failed);
        }
    }
}
