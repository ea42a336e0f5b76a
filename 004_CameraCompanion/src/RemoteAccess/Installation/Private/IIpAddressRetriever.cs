/*
 * Declares an internal async lookup of a Device's IP address; it takes no cancellation token, so
 * callers cannot cancel it.
 */
namespace CameraCompanion.RemoteAccess.Installation.Private
{
    using System.Net;
    using System.Threading.Tasks;

    using Devices;

    internal interface IIpAddressRetriever
    {
        Task<IPAddress> GetDeviceIpAddressAsync(Device device);
    }
}
