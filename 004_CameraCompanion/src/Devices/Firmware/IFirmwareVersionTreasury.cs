using Axis.Core.Contracts;
using Axis.Web.FirmwareLegacy;
using CameraCompanion.Configuration.Caching.Nvr;
using CameraCompanion.Devices.ProductInfo;
using System.Threading.Tasks;
using System;

namespace CameraCompanion.Devices.Firmware
{
    /// <summary>
    /// The members of FirmwareVersionTreasury that its callers use.
    /// </summary>
    internal interface IFirmwareVersionTreasury
    {
        Task<FirmwareVersion> TryGetFirmwareVersionAsync(string serialNumber);
    }
}
