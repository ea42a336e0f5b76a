using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.Firmware.Nvr;
using CameraCompanion.Devices.ProductInfo;
using System.Threading.Tasks;
using System;

namespace CameraCompanion.Devices.Firmware
{
    /// <summary>
    /// The members of FirmwareInstaller that its callers use.
    /// </summary>
    internal interface IFirmwareInstaller
    {
        Task InstallFirmwareAsync(FirmwareUpgradeInfoBase firmwareUpgradeInfo);
    }
}
