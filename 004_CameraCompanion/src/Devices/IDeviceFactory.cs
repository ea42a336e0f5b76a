/*
 * Creates a Device from a serial number, optionally with credentials, or asynchronously with
 * credentials, address, port and IPv6 address.
 */
using System.Net;
using System.Threading.Tasks;

namespace CameraCompanion.Devices
{
    public interface IDeviceFactory
    {
        Task<Device> CreateAsync(string serialNumber, NetworkCredential credential, string address, uint port, string ipv6Address);

        Device Create(string serialNumber, NetworkCredential credential);

        Device Create(string serialNumber);
    }
}
