using Axis.Core.Contracts;
using Axis.Vapix;
using CameraCompanion.Wrappers.Vapix.Param;
using System.Threading.Tasks;
using System.Threading;

namespace CameraCompanion.Devices.DeviceConnection
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.DeviceConnection.Private.DeviceVerifier"/> that its callers use.
    /// </summary>
    public interface IDeviceVerifier
    {
        Task<bool> VerifyCachedAddressAsync(Device device);
    }
}
