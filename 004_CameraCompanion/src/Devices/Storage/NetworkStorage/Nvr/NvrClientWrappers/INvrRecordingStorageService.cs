/*
 * Reads an NVR's recording storage limits, optionally filtered by diskId, and sets a size limit on
 * a given disk.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.Nvr;
using Axis.Vapix.Recordings.Storage;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers
{
	public interface INvrRecordingStorageService
	{
		Task<NvrResponse<RecordingStorageResult, IEnumerable<StorageLimit>>> GetRecordingStorageLimitsAsync(Device device, CancellationToken ct, string diskId = null);
		Task<bool> SetRecordingStorageLimitAsync(Device device, string diskId, long size, CancellationToken ct);
	}
}
