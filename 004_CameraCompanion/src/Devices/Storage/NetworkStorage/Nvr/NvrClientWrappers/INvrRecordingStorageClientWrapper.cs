/*
 * Declares reads and writes of recording storage limits on an NVR. Each comes in two forms: one
 * taking a Device, and one taking ConnectionInfo plus NetworkCredential.
 */
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.Nvr;
using Axis.Vapix.Recordings.Storage;
using CameraCompanion.Devices.DeviceConnection;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers
{
	public interface INvrRecordingStorageClientWrapper
	{
		/// <summary>
		/// Reads return an NvrResponse typed over RecordingStorageResult and a sequence of
		/// StorageLimit; diskId is optional and defaults to null.
		/// </summary>
		Task<NvrResponse<RecordingStorageResult, IEnumerable<StorageLimit>>> GetRecordingStorageLimitsAsync(Device device, CancellationToken ct, string diskId = null);
		Task<NvrResponse<RecordingStorageResult, IEnumerable<StorageLimit>>> GetRecordingStorageLimitsAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, CancellationToken ct, string diskId = null);

		/// <summary>
		/// Setters take a disk id and a size as a long, and report the outcome as a bool.
		/// </summary>
		Task<bool> SetRecordingStorageLimitAsync(Device device, string diskId, long size, CancellationToken ct);
		Task<bool> SetRecordingStorageLimitAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, string diskId, long size, CancellationToken ct);
	}
}
