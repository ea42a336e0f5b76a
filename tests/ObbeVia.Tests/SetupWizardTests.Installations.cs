using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.Disks;
using Axis.Vapix.Param;
using Axis.Vapix.Simulation;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Storage.SDCard;
using CameraCompanion.SetupWizard.InstallCameras;
using CameraCompanion.SetupWizard.InstallCameras.Private;
using CameraCompanion.Wrappers.Vapix.Disks.Private;
using CameraCompanion.Wrappers.Vapix.Param;
using Xunit;

namespace ObbeVia.Tests
{
    /// <summary>Install steps of the setup wizard on the simulated camera 127.0.0.11, in the order InstallSequence runs them.</summary>
    public class SetupWizardInstallationTests
    {
        private const string Serial = "ACCC8E000011";

        [Fact]
        public async Task Install_SetsUpWebInterfaceSkipsDeviceWizardAndFormatsTheChosenSdCard()
        {
            SimulatedDevices.Reset();
            var simulated = SimulatedDevices.TryFindBySerialNumber(Serial);
            var camera = Camera(SimulatedDisks.Find(simulated, Disk.SDCardId).ToDisk());
            var converter = StorageDiskHealthTests.Converter();
            var param = new ParamClientWrapper(new ParamClient(), converter);

            await new InitialWebGuiParametersInstallation(param).SetParametersAsync(camera);
            await new SkipAcaWizardInstallation(param, converter).SetSkipWizardParameterAsync(camera);
            await Disks().InstallDisksAsync(new[] { camera }, "pass", CancellationToken.None);

            var card = SimulatedDisks.Find(simulated, Disk.SDCardId);
            Assert.Equal(("yes", "yes"), (simulated.GetParameter(VapixParameters.WebGuiInitialSetupDone), simulated.GetParameter(VapixParameters.SkipSetupWizard)));
            Assert.Equal((DiskFileSystem.Ext4, DiskStatus.Mounted, card.TotalSize), (card.FileSystem, card.Status, card.FreeSize));
            SimulatedDevices.Reset();
        }

        [Fact]
        public async Task Install_KeepsAnEncryptedCardEncryptedUnderTheNewPassword()
        {
            SimulatedDevices.Reset();
            var card = SimulatedDisks.Find(SimulatedDevices.TryFindBySerialNumber(Serial), Disk.SDCardId);
            card.FileSystem = DiskFileSystem.Ext4;
            card.EncryptionEnabled = true;
            card.Passphrase = "old";

            await Disks().InstallDisksAsync(new[] { Camera(card.ToDisk()) }, "pass", CancellationToken.None);

            Assert.Equal((true, "pass", DiskStatus.Mounted), (card.EncryptionEnabled, card.Passphrase, card.Status));
            SimulatedDevices.Reset();
        }

        private static DiskInstallation Disks() => new DiskInstallation(new DiskClientWrapper(new DiskClient(), null, StorageDiskHealthTests.Converter(), null, null, null, null));

        private static InstallCamera Camera(Disk sdCard)
            => new InstallCamera("Door", new NetworkCredential("root", "pass"), 0, false, false, 1, Serial, new SdCardStorageInformation(sdCard), default, "M3106-L Mk II", "10.12.114", null, ProductType.Camera);
    }
}
