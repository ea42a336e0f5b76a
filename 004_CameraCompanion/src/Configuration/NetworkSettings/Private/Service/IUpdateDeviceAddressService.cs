/*
 * Declares an asynchronous address update for a device serial, returning a bool.
 */
using System.Threading.Tasks;

namespace CameraCompanion.Configuration.NetworkSettings.Private.Service
{
    internal interface IUpdateDeviceAddressService
    {
        Task<bool> UpdateAsync(string serialNumber);
    }
}
