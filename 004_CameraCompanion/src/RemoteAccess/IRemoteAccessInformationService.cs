using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;

namespace CameraCompanion.RemoteAccess
{
    /// <summary>
    /// Tells whether a device is reached through remote access rather than on the local network.
    /// </summary>
    internal interface IRemoteAccessInformationService
    {
        bool IsRemote(Device device);

        bool IsRemote(Camera camera);

        Task<bool> IsRemoteAsync(Device device);

        Task<bool> IsRemoteAsync(Camera camera);

        bool IsRemoteAddress(string address);

        bool IsRemoteSerial(string serialNumber);
    }
}
