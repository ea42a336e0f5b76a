/*
 * Manages network shares on a device: testing, connecting, modifying, listing, removing, binding
 * and unbinding. Connect, modify, remove and bind return a string, while unbind returns nothing.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.Shares;

namespace CameraCompanion.Devices.Storage.NetworkStorage
{
    internal interface INetworkShareService
    {
        Task<NetworkShareTestResult> TestNetworkShareAsync(Device device, NetworkShareInfo networkShare, CancellationToken cancellationToken);
        /// <summary>
        /// Unlike its neighbours, this takes no cancellation token. autoMount stays false unless
        /// the caller passes true.
        /// </summary>
        Task<string> BindNetworkShareAsync(Device device, string shareId, bool autoMount = false);
        Task UnbindNetworkShareAsync(Device device, string shareId, CancellationToken ct);
        Task<string> ConnectNetworkShareAsync(Device device, NetworkShareInfo networkShare, CancellationToken ct);
        Task<string> ModifyNetworkShareAsync(Device device, string shareId, NetworkShareInfo networkShare, CancellationToken ct);
        Task<IEnumerable<NetworkShare>> ListNetworkSharesAsync(Device device, CancellationToken ct);
        Task<string> RemoveNetworkShareAsync(Device device, string shareId, CancellationToken ct);
    }
}
