/*
 * Declares an asynchronous lookup that resolves the IP address of a given device.
 */
using System.Net;
using System.Threading.Tasks;
using CameraCompanion.Devices;

namespace CameraCompanion.RemoteAccess.Acap.Private
{
    internal interface IIpAddressRetriever
    {
        Task<IPAddress> GetDeviceIpAddressAsync(Device device);
    }
}
