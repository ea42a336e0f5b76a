using Axis.Core.Contracts;
using CameraCompanion.Cameras;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.DeviceConnection
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.DeviceConnection.Private.TunnelService"/> that its callers use.
    /// </summary>
    public interface ITunnelService
    {
        Task<bool> IsTunnelingAsync(string serialNumber);

        Task<IReadOnlyList<Camera>> GetCamerasUsingSameNvrTunnelAsync(string nvrSerialNumber);
    }
}
