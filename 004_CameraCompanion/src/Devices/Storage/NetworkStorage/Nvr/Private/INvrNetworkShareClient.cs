/*
 * Contract for managing network shares on an NVR reached through NvrConnectionInfo. Create returns
 * the new share, update and delete report their outcome as a bool, and list returns the shares.
 * Delete identifies the share by a device id string instead of share details.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private
{
    internal interface INvrNetworkShareClient
    {
        Task<NvrNetworkShare> CreateShareAsync(NvrConnectionInfo connectionInfo, NvrNetworkShareAddUpdateInfo nvrShareCreationInfo, CancellationToken ct);
        Task<bool> UpdateShareAsync(NvrConnectionInfo connectionInfo, NvrNetworkShareAddUpdateInfo nvrShareCreationInfo, CancellationToken ct);
        Task<bool> DeleteShareAsync(NvrConnectionInfo connectionInfo, string deviceId, CancellationToken ct);
        Task<IReadOnlyList<ListedNvrNetworkShare>> ListSharesAsync(NvrConnectionInfo connectionInfo, CancellationToken ct);
    }
}
