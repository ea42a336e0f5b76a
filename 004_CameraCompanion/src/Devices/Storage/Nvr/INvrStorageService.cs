using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage;

namespace CameraCompanion.Devices.Storage.Nvr
{
    /// <summary>
    /// Storage devices (cameras recording to the recorder) and network shares on a recorder.
    /// </summary>
    public interface INvrStorageService
    {
        Task<bool> CreateStorageDeviceAsync(Device nvrDevice, string serial, CancellationToken ct);

        Task<bool> CreateExternalDeviceAsync(Device device, string cameraSerial, NetworkCredential externalDeviceCredentials, string cameraAddress, CancellationToken ct);

        Task<bool> UpdateExternalDeviceAsync(Device device, string cameraSerial, NetworkCredential externalDeviceCredentials, string cameraAddress, CancellationToken ct);

        Task<bool> UpdatePasswordOnExternalDeviceAsync(Device device, string cameraSerial, NetworkCredential externalDeviceCredentials, CancellationToken ct);

        Task<bool> DeleteStorageDeviceAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, string serial, CancellationToken ct);

        Task<bool> DeleteStorageDeviceAsync(Device device, string serial, CancellationToken ct);

        Task<NvrNetworkShareInfo> AddShareAsync(Device device, NvrNetworkShareParameters nvrShareCreationInfo, CancellationToken ct);

        Task<bool> RemoveShareAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, string serial, CancellationToken ct);

        Task<NvrNetworkShareParameters> CreateUpdatedNvrNetworkShareAsync(Device device, NvrListedNetworkShareInfo existingShare, CancellationToken ct);

        Task<bool> UpdateShareAsync(Device device, NvrNetworkShareParameters nvrNetworkShareParameters, CancellationToken ct);

        Task<NvrListedNetworkShareInfo> TryGetExistingShareAsync(Device device, string deviceSerial);

        Task<IReadOnlyList<NvrListedNetworkShareInfo>> ListSharesAsync(Device device, CancellationToken ct);

        Task<IReadOnlyCollection<NvrListedStorageDevice>> ListStorageDevicesAsync(Device device, CancellationToken ct);
    }
}
