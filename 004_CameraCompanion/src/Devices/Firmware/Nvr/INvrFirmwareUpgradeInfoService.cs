using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Web.FirmwareLegacy;
using Axis.Web;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info;
using CameraCompanion.SetupWizard.InstallCameras;
using CameraCompanion.SignIn.SolmeBex.OAuth;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System;
using Telvonex.Firmware;

namespace CameraCompanion.Devices.Firmware.Nvr
{
    /// <summary>
    /// The members of NvrFirmwareUpgradeInfoService that its callers use.
    /// </summary>
    internal interface INvrFirmwareUpgradeInfoService
    {
        Task<IReadOnlyList<WizardFirmwareUpgradeNvr>> GetWizardFirmwareUpgradeNvrListAsync(IEnumerable<AccessibleWizardNvrInfo> accessibleNvrInfoList, Action<FirmwareDownloadProgress> reportAction);
    }
}
