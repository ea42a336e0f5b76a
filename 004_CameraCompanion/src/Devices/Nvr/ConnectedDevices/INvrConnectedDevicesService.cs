using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers;

namespace CameraCompanion.Devices.Nvr.ConnectedDevices
{
    /// <summary>
    /// Lists the devices plugged directly into a recorder's switch ports.
    /// </summary>
    public interface INvrConnectedDevicesService
    {
        Task<IReadOnlyCollection<DirectlyConnectedDevice>> GetDevicesAsync(Device device, CancellationToken ct);
    }
}
