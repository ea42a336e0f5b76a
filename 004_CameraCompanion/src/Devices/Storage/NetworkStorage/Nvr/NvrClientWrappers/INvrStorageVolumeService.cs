/*
 * Creates, updates, lists and deletes storage volumes on an NVR. A volume is created for a device
 * serial with a maxAge and is later addressed by storage id. Create returns a result object, while
 * update and delete return a bool.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix;
using Axis.Vapix.Nvr.Info;
using Axis.Vapix.Nvr.StorageVolume;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers
{
	public interface INvrStorageVolumeService
	{
		Task<CreateStorageVolumeResult> CreateStorageVolumeAsync(Device device, string serialNumber, int maxAge, CancellationToken ct);
		Task<bool> UpdateStorageVolumeAsync(Device device, string storageId, int maxAge, CancellationToken ct);
		Task<IEnumerable<NvrStorageVolumeInfo>> ListStorageVolumesAsync(Device device, CancellationToken ct);
		Task<bool> DeleteStorageVolumeAsync(Device device, string storageId, CancellationToken ct);
	}
}
