using System.Threading.Tasks;
using Axis.Web.FirmwareLegacy;

namespace CameraCompanion.Devices.Firmware
{
    /// <summary>
    /// The firmware version of a device of the site by serial number, from the camera or the recorder
    /// cache as its product type says; null when unknown.
    /// </summary>
    internal interface IFirmwareVersionTreasury
    {
        Task<FirmwareVersion> TryGetFirmwareVersionAsync(string serialNumber);
    }
}
