using Axis.Core.DependencyInjection;
using Axis.Web.FirmwareLegacy;
using CameraCompanion.Common.Service.Cache;
using CameraCompanion.Configuration.Caching;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Firmware
{
    /// <summary>
    /// The members of FirmwareVersionCache that its callers use.
    /// </summary>
    internal interface IFirmwareVersionCache
    {
        Task<FirmwareVersion> GetFirmwareVersionAsync(string serialNumber);
    }
}
