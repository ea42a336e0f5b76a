/*
 * Manages storage devices, tunnel devices and network shares on an NVR. Most operations take a
 * Device. Deletion, share removal, and one update and one list overload each take ConnectionInfo
 * with explicit credentials instead. A tunnel device is created or updated for a camera serial,
 * address and port, with credentials for the tunnel. An existing share can be updated in two
 * steps: CreateUpdatedNvrNetworkShareAsync builds parameters from a listed share, and
 * UpdateShareAsync applies them.
 */
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix;
using Axis.Vapix.Nvr.Storage;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers
{
	public interface INvrStorageService
	{
		Task<bool> CreateStorageDeviceAsync(Device device, string serial, CancellationToken ct);
		Task<bool> CreateTunnelDeviceAsync(Device nvrDevice, string cameraSerial, NetworkCredential tunnelCredentials, string cameraAddress, uint cameraPort, CancellationToken ct);
		Task<bool> UpdateTunnelDeviceAsync(Device nvrDevice, string cameraSerial, NetworkCredential tunnelCredentials, string cameraAddress, uint cameraPort, CancellationToken ct);
		Task<bool> DeleteStorageDeviceAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, string deviceId, CancellationToken ct);
		Task<IEnumerable<NvrListedStorageDevice>> ListStorageDevicesAsync(Device device, CancellationToken ct);
		Task<IEnumerable<NvrListedStorageDevice>> ListStorageDevicesAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, CancellationToken ct);
		/// <summary>
		/// Returns the created share's info rather than a bool, unlike the other mutating calls.
		/// </summary>
		Task<NvrNetworkShareInfo> AddShareAsync(Device device, NvrNetworkShareParameters nvrShareCreationInfo, CancellationToken ct);
		Task<bool> RemoveShareAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, string deviceId, CancellationToken ct);
		Task<NvrNetworkShareParameters> CreateUpdatedNvrNetworkShareAsync(Device device, NvrListedNetworkShareInfo existingShare, CancellationToken ct);
		Task<bool> UpdateShareAsync(Device device, NvrNetworkShareParameters nvrNetworkShareParameters, CancellationToken ct);
		Task<bool> UpdateShareAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, NvrNetworkShareParameters nvrShareCreationInfo, CancellationToken ct);
		/// <summary>
		/// The only member of this interface without a CancellationToken; it looks up a listed
		/// share by device serial.
		/// </summary>
		Task<NvrListedNetworkShareInfo> TryGetExistingShareAsync(Device device, string deviceSerial);
		Task<IReadOnlyList<NvrListedNetworkShareInfo>> ListSharesAsync(Device device, CancellationToken ct);
		Task<IReadOnlyList<NvrListedNetworkShareInfo>> ListSharesAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, CancellationToken ct);
	}
}
