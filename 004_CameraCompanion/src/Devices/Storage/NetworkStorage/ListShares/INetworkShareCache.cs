/*
 * Cached lookup of the network share for a serial number.
 */
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.NetworkStorage.ListShares
{
    internal interface INetworkShareCache
    {
        Task<NetworkShareInfo> GetNetworkShareAsync(string serialNumber);
    }
}
