/*
 * Declares a try-style asynchronous lookup of hardware id by NVR serial number.
 */
using System.Threading.Tasks;
using Telvonex.Firmware.FirmwareInfo;

namespace CameraCompanion.Configuration.Caching.Nvr
{
    public interface INvrHardwareIdCache
    {
        Task<HardwareId> TryGetAsync(string serialNumber);
    }
}
