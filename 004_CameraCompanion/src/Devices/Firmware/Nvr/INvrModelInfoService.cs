using System.Collections.Generic;
using System.Threading.Tasks;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info;

namespace CameraCompanion.Devices.Firmware.Nvr
{
    /// <summary>
    /// Model, firmware and hardware id of the site's recorders; implemented by NvrModelInfoService.
    /// </summary>
    internal interface INvrModelInfoService
    {
        Task<IReadOnlyCollection<NvrDeviceModelInfo>> GetNvrModelInfoAsync();

        Task<NvrDeviceModelInfo> TryGetNvrModelInfoAsync(Device device);
    }
}
