/*
 * Converts a device's network share to IPv6 and returns whether it did. One overload names the
 * share and the recorder Device explicitly.
 */
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.Shares;

namespace CameraCompanion.Devices.Storage.NetworkStorage
{
    public interface IConvertShareService
    {
        Task<bool> ConvertToIpv6ShareAsync(Device device, CancellationToken ct);

        Task<bool> ConvertToIpv6ShareAsync(Device device, NetworkShare networkShare, Device nvrDevice, CancellationToken ct);
    }
}
