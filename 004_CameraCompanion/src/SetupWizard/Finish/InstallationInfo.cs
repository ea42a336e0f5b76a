/*
 * Holds the devices collected for an installation as read-only lists that are supplied at
 * construction. For cameras it also groups the install entries by serial number once, in the
 * constructor, so callers can spot several entries that share one serial.
 */
using System.Collections.Generic;
using System.Linq;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Firmware.Nvr;
using CameraCompanion.SetupWizard.InstallCameras;
using Axis.Core.Contracts;
using Axis.Web.FirmwareLegacy;

namespace CameraCompanion.SetupWizard.Finish
{
    public class InstallationNvrs
    {
        public InstallationNvrs(IReadOnlyList<Device> nvrs, IReadOnlyList<WizardFirmwareUpgradeNvr> nvrsToUpgrade)
        {
            Nvrs = nvrs;
            NvrsToUpgrade = nvrsToUpgrade;
        }

        public IReadOnlyList<Device> Nvrs { get; }

        public IReadOnlyList<WizardFirmwareUpgradeNvr> NvrsToUpgrade { get; }
    }

    public class InstallationCameras
    {
        public InstallationCameras(IReadOnlyList<InstallCamera> installCameras,
            IReadOnlyList<Product> cameraProductsToUpgrade)
        {
            Parameter.RequiresNotNull(installCameras, nameof(installCameras));
            Parameter.RequiresNotNull(cameraProductsToUpgrade, nameof(cameraProductsToUpgrade));

            InstallCameras = installCameras;
            CameraProductsToUpgrade = cameraProductsToUpgrade;
            // ToList runs the grouping immediately, so the groups describe the list as it was at
            // construction. Any group with more than one element means several entries share a
            // serial number.
            CamerasSameSerial =
                installCameras.GroupBy(i => i.SerialNumber).ToList();
        }

        public IReadOnlyList<InstallCamera> InstallCameras { get; }

        public IReadOnlyList<Product> CameraProductsToUpgrade { get; }

        public IReadOnlyCollection<IGrouping<string, InstallCamera>> CamerasSameSerial { get; }
    }
}
