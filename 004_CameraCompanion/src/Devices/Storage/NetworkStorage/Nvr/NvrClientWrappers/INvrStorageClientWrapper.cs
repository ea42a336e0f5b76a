namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers
{
    using System.Collections.Generic;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.Nvr.Storage;
    using Providers;

    /// <summary>
    /// Manages the recorder side of network storage: storage devices, tunnel devices for cameras,
    /// and network shares.
    /// </summary>
    public interface INvrStorageClientWrapper
    {
        /// <summary>
        /// Creates storage device. </summary>
        Task<bool> CreateStorageDeviceAsync(Device device, string serial, CancellationToken ct);

        /// <summary>
        /// Creates storage device tunnel. </summary>
        Task<bool> CreateTunnelDeviceAsync(Device nvrDevice, string cameraSerial, NetworkCredential tunnelCredentials, string cameraAddress, CancellationToken ct);

        /// <summary>
        /// Updates storage device tunnel. </summary>
		Task<bool> UpdateTunnelDeviceAsync(Device nvrDevice, string cameraSerial, NetworkCredential tunnelCredentials, string cameraAddress, CancellationToken ct);

        /// <summary>
        /// Updates tunnel device, with new credentials.
        /// </summary>
        Task<bool> UpdatePasswordOnTunnelDeviceAsync(Device device, string cameraSerial, NetworkCredential tunnelCredentials, CancellationToken ct);

        /// <summary>
        /// Deletes storage device from NVR.
        /// </summary>
        /// <param name="connectionInfo">Connection info.</param>
        /// <param name="credentials">Credential.</param>
        /// <param name="deviceId">Device id.</param>
        /// <param name="ct">Cancellation token.</param>
        Task<bool> DeleteStorageDeviceAsync(DeviceConnection.ConnectionInfo connectionInfo, NetworkCredential credentials, string deviceId, CancellationToken ct);

        /// <summary>
        /// Deletes storage device from NVR.
        /// </summary>
        /// <param name="device">Device used for ids.</param>
        /// <param name="serial">Serial of camera whose device to delete.</param>
        /// <param name="ct">Cancellation token.</param>
        Task<bool> DeleteStorageDeviceAsync(Device device, string serial, CancellationToken ct);

        /// <summary>
        /// Lists storage devices on the specified NVR.
        /// </summary>
        /// <param name="device">NVR.</param>
        /// <param name="ct">Cancellation token.</param>
        Task<IEnumerable<Storage.NvrListedStorageDevice>> ListStorageDevicesAsync(Device device, CancellationToken ct);

        /// <summary>
        /// Lists storage devices on the specified NVR.
        /// </summary>
        /// <param name="connectionInfo">Connection info.</param>
        /// <param name="credentials">Credential.</param>
        /// <param name="ct">Cancellation token.</param>
        Task<IEnumerable<Storage.NvrListedStorageDevice>> ListStorageDevicesAsync(DeviceConnection.ConnectionInfo connectionInfo, NetworkCredential credentials, CancellationToken ct);

        /// <summary>
        /// Adds network share.
        /// </summary>
        /// <param name="device">NVR.</param>
        /// <param name="nvrShareCreationInfo">Information about share to create.</param>
        /// <param name="ct">Cancellation token.</param>
        Task<Storage.NvrNetworkShareInfo> AddShareAsync(Device device, Storage.NvrNetworkShareParameters nvrShareCreationInfo, CancellationToken ct);

        /// <summary>
        /// Removes network share from NVR.
        /// </summary>
        /// <param name="connectionInfo">Connection info.</param>
        /// <param name="credentials">Credential.</param>
        /// <param name="deviceId">Device id.</param>
        /// <param name="ct">Cancellation token.</param>
        Task<bool> RemoveShareAsync(DeviceConnection.ConnectionInfo connectionInfo, NetworkCredential credentials, string deviceId, CancellationToken ct);

        /// <summary>
        /// Creates updated share parameters from an existing share.
        /// </summary>
        /// <param name="existingShare">Existing share.</param>
        /// <param name="ct">Cancellation token.</param>
        Task<Storage.NvrNetworkShareParameters> CreateUpdatedNvrNetworkShareAsync(Device device, Storage.NvrListedNetworkShareInfo existingShare, CancellationToken ct);

        /// <summary>
        /// Updates a network share on the specified NVR.
        /// </summary>
        /// <param name="device">NVR</param>
        /// <param name="nvrNetworkShareParameters">Share information.</param>
        /// <param name="ct">Cancellation token.</param>
        Task<bool> UpdateShareAsync(Device device, Storage.NvrNetworkShareParameters nvrNetworkShareParameters, CancellationToken ct);

        /// <summary>
        /// Updates a share using raw connection info and credentials instead of a Device record.
        /// </summary>
        Task<bool> UpdateShareAsync(DeviceConnection.ConnectionInfo connectionInfo, NetworkCredential credentials, Storage.NvrNetworkShareParameters nvrShareCreationInfo,
            CancellationToken ct);

        /// <summary>
        /// Takes no cancellation token, so a slow recorder cannot be cancelled from here.
        /// </summary>
        Task<Storage.NvrListedNetworkShareInfo> TryGetExistingShareAsync(Device device, string deviceSerial);

        /// <summary>
        /// Lists the shares on a recorder known as a Device record.
        /// </summary>
        Task<IReadOnlyList<Storage.NvrListedNetworkShareInfo>> ListSharesAsync(Device device, CancellationToken ct);
        /// <summary>
        /// Same listing, addressed by raw connection info and credentials.
        /// </summary>
        Task<IReadOnlyList<Storage.NvrListedNetworkShareInfo>> ListSharesAsync(DeviceConnection.ConnectionInfo connectionInfo, NetworkCredential credentials, CancellationToken ct);
    }
}
