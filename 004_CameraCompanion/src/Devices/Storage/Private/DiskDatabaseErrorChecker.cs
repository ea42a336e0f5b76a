/*
 * Decides whether a camera's storage should be treated as having a database error by probing it
 * with a request for its oldest recording on that disk. A successful probe means no error. A
 * NoContactException wrapping an HTTP 400 protocol error counts as an error, and so does a
 * VapixException; both are logged as warnings. Any exception that neither catch clause matches
 * reaches the caller.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.Disks;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Recordings;

namespace CameraCompanion.Devices.Storage.Private
{
    internal class DiskDatabaseErrorChecker : IDiskDatabaseErrorChecker
    {
        private readonly IDeviceInfoCache deviceInfoCache;
        private readonly IRecordingService recordingService;

        public DiskDatabaseErrorChecker(IDeviceInfoCache deviceInfoCache, IRecordingService recordingService)
        {
            this.deviceInfoCache = deviceInfoCache;
            this.recordingService = recordingService;
        }

        /// <summary>
        /// Returns false only when the oldest-recording query completes; both handled failure paths
        /// fall through to return true.
        /// </summary>
        public async Task<bool> CheckIfStorageHasDatabaseErrorAsync(Camera camera, Disk disk, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));
            Parameter.RequiresNotNull(disk, nameof(disk));

            DeviceInfo deviceInfo = await deviceInfoCache.GetDeviceInfoAsync(camera.SerialNumber);

            try
            {
                await recordingService.GetOldestRecordingAsync(camera, disk.Id, ct);
                return false;
            }
            catch (NoContactException e) when (IsCameraDatabaseWriteError(e))
            {
                // The filter runs before the stack unwinds. When it returns false, the second
                // clause can still handle the exception, but only if it is a VapixException.
                Log.Warn($"Storage error probably because of camera database write error on {camera} - {disk.Id}");
            }
            catch (VapixException e)
            {
                Log.Warn($"Error getting oldest recordings on {camera} for {disk.Id}: {e}");
            }

            return true;
        }

        /// <summary>
        /// True only for an HTTP 400 answer: the inner exception must be a WebException with
        /// ProtocolError status that carries an HttpWebResponse. A missing inner exception gives
        /// false, and so does a failure with no response, such as a timeout.
        /// </summary>
        private static bool IsCameraDatabaseWriteError(NoContactException e)
        {
            WebException webException = e.InnerException as WebException;
            // The null-conditional leaves this null when there is no WebException, so the first
            // check in the return covers both missing pieces.
            HttpWebResponse httpWebResponse = webException?.Response as HttpWebResponse;

            return httpWebResponse != null
                && webException.Status == WebExceptionStatus.ProtocolError
                && httpWebResponse.StatusCode == HttpStatusCode.BadRequest;
        }
    }
}
