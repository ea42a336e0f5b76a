/*
 * Declares a try-style asynchronous lookup of firmware version by NVR serial number.
 */
using System.Threading.Tasks;
using Axis.Web.FirmwareLegacy;

namespace CameraCompanion.Configuration.Caching.Nvr
{
    public interface INvrFirmwareVersionCache
    {
        Task<FirmwareVersion> TryGetAsync(string serialNumber);
    }
}
