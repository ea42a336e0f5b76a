using Axis.Core.Contracts;
using CameraCompanion.Devices.Firmware.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info;
using CameraCompanion.SetupWizard.Finish;
using CameraCompanion.SetupWizard.InstallCameras;
using CameraCompanion.SetupWizard;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System;

namespace CameraCompanion.Devices.Firmware
{
    /// <summary>
    /// The members of WizardDevicesToInstallAndUpgradeService that its callers use.
    /// </summary>
    internal interface IWizardDevicesToInstallAndUpgradeService
    {
        Task<InstallationCameras> GetCamerasToInstallAndUpgradeAsync(IEnumerable<WizardCamera> cameras, Action<FirmwareDownloadProgress> handleProgressAction);

        Task<IReadOnlyList<WizardFirmwareUpgradeNvr>> GetNvrsToUpgradeAsync(IEnumerable<Device> nvrs, Action<FirmwareDownloadProgress> handleProgressAction);
    }
}
