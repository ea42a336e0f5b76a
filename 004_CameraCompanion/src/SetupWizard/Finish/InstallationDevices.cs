/*
 * Bundles what the setup wizard gathered for its finish step: the cameras to install, the camera
 * products to upgrade and the NVRs to upgrade. The constructor rejects null lists, stores them as
 * given and computes two derived values once. These are a grouping of the install cameras by
 * serial number and a flag telling whether any NVR needs an upgrade.
 */
using System.Collections.Generic;
using System.Linq;
using Axis.Core.Contracts;
using Axis.Core.Contracts.Private;
using Axis.Web.Firmware;
using CameraCompanion.Devices.Firmware;
using CameraCompanion.SetupWizard.InstallCameras;

namespace CameraCompanion.SetupWizard.Finish
{
    public class InstallationDevices
    {
        public InstallationDevices(
            IReadOnlyList<InstallCamera> installCameras,
            IReadOnlyList<Product> cameraProductsToUpgrade,
            IReadOnlyList<WizardFirmwareUpgradeNvr> nvrsToUpgrade)
        {
            Parameter.RequiresNotNull(installCameras, nameof(installCameras));
            Parameter.RequiresNotNull(cameraProductsToUpgrade, nameof(cameraProductsToUpgrade));
            Parameter.RequiresNotNull(nvrsToUpgrade, nameof(nvrsToUpgrade));

            InstallCameras = installCameras;
            CameraProductsToUpgrade = cameraProductsToUpgrade;
            NvrsToUpgrade = nvrsToUpgrade;
            // ToList materialises the groups here. A group with more than one entry means several
            // install cameras report the same serial number.
            CamerasSameSerial = installCameras.GroupBy(i => i.SerialNumber).ToList();
            HasNvrsToUpgrade = NvrsToUpgrade.Any();
        }

        public IReadOnlyList<InstallCamera> InstallCameras { get; }

        public IReadOnlyList<Product> CameraProductsToUpgrade { get; }

        public IReadOnlyList<WizardFirmwareUpgradeNvr> NvrsToUpgrade { get; }

        public IReadOnlyCollection<IGrouping<string, InstallCamera>> CamerasSameSerial { get; }

        public bool HasNvrsToUpgrade { get; }
    }
}
