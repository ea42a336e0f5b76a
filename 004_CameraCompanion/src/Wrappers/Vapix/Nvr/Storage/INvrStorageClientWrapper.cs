/*
 * Contract for storage, tunnel and network-share management on a network video recorder, with
 * tunnel and storage devices tied to camera serial numbers. Many operations come in two forms: one
 * reaches the recorder through a Device, the other through a ConnectionInfo plus explicit
 * NetworkCredential. Results are boolean success flags, listings or share records, and every
 * member except the existing-share lookup takes a cancellation token.
 */
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage;

namespace CameraCompanion.Wrappers.Vapix.Nvr.Storage
{
    public interface INvrStorageClientWrapper
    {
        /// <summary>
        /// Create virtual storage device corresponding to a virtual camera
        /// </summary>
        /// <param name="device">media controller</param>
        /// <param name="serial">camera serial number</param>
        /// <param name="ct">task cancellation token</param>
        /// <remarks>expecting storage devices are of type VirtualExternal</remarks>
        Task<bool> CreateStorageDeviceAsync(Device device, string serial, CancellationToken ct);
        /// <summary>
        /// Creates a tunnel device on the recorder for the camera with this serial, registering the
        /// tunnel credentials and camera address; the boolean reports success.
        /// </summary>
        Task<bool> CreateTunnelDeviceAsync(Device nvrDevice, string cameraSerial, NetworkCredential tunnelCredentials, string cameraAddress, CancellationToken ct);
        /// <summary>
        /// Takes the same inputs as creation but applies them to the existing tunnel device for
        /// that camera serial.
        /// </summary>
        Task<bool> UpdateTunnelDeviceAsync(Device nvrDevice, string cameraSerial, NetworkCredential tunnelCredentials, string cameraAddress, CancellationToken ct);
        /// <summary>
        /// Changes only the credentials on the tunnel device; unlike the two methods above it takes
        /// no camera address.
        /// </summary>
        Task<bool> UpdatePasswordOnTunnelDeviceAsync(Device device, string cameraSerial, NetworkCredential tunnelCredentials, CancellationToken ct);

        /// <summary>
        /// Delete storage device by ID
        /// </summary>
        Task<bool> DeleteStorageDeviceAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, string deviceId, CancellationToken ct);

        /// <summary>
        /// Delete a storage device corresponding to a virtual camera
        /// </summary>
        /// <param name="device">media controller</param>
        /// <param name="serial">camera serial number</param>
        /// <param name="ct">task cancellation token</param>
        Task<bool> DeleteStorageDeviceAsync(Device device, string serial, CancellationToken ct);

        /// <summary>
        /// Lists storage devices, reaching the recorder through a Device.
        /// </summary>
        Task<IEnumerable<NvrListedStorageDevice>> ListStorageDevicesAsync(Device device,
            CancellationToken ct);

        /// <summary>
        /// Overload of the listing that reaches the recorder from connection info and explicit
        /// credentials instead of a Device.
        /// </summary>
        Task<IEnumerable<NvrListedStorageDevice>> ListStorageDevicesAsync(ConnectionInfo connectionInfo,
            NetworkCredential credentials,
            CancellationToken ct);

        /// <summary>
        /// Adds a share described by the parameters and returns the resulting share info.
        /// </summary>
        Task<NvrNetworkShareInfo> AddShareAsync(Device device, NvrNetworkShareParameters nvrShareCreationInfo, CancellationToken ct);
        /// <summary>
        /// Removes a share by device id, reaching the recorder by connection info and credentials;
        /// no Device overload is declared here.
        /// </summary>
        Task<bool> RemoveShareAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, string deviceId, CancellationToken ct);
        /// <summary>
        /// Builds share parameters from a listed share; the result type is what UpdateShareAsync
        /// accepts, so it can be passed straight to an update.
        /// </summary>
        Task<NvrNetworkShareParameters> CreateUpdatedNvrNetworkShareAsync(Device device, NvrListedNetworkShareInfo existingShare, CancellationToken ct);

        /// <summary>
        /// Updates a share, reaching the recorder through a Device.
        /// </summary>
        Task<bool> UpdateShareAsync(Device device, NvrNetworkShareParameters nvrNetworkShareParameters, CancellationToken ct);

        /// <summary>
        /// Same update, reaching the recorder through connection info and credentials instead of a
        /// Device.
        /// </summary>
        Task<bool> UpdateShareAsync(ConnectionInfo connectionInfo, NetworkCredential credentials,
            NvrNetworkShareParameters nvrShareCreationInfo, CancellationToken ct);

        /// <summary>
        /// Looks up a listed share by device serial; unlike the other members it takes no
        /// cancellation token.
        /// </summary>
        Task<NvrListedNetworkShareInfo> TryGetExistingShareAsync(Device device, string deviceSerial);

        /// <summary>
        /// Shares come back as a read-only list, while storage-device listings return IEnumerable.
        /// </summary>
        Task<IReadOnlyList<NvrListedNetworkShareInfo>> ListSharesAsync(Device device, CancellationToken ct);

        /// <summary>
        /// Overload that lists shares from connection info and credentials instead of a Device.
        /// </summary>
        Task<IReadOnlyList<NvrListedNetworkShareInfo>> ListSharesAsync(ConnectionInfo connectionInfo,
            NetworkCredential credentials,
            CancellationToken ct);
    }
}
