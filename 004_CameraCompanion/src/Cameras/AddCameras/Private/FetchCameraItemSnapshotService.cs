/*
 * Fetches a snapshot stream for one camera video source and returns null instead of throwing on
 * the expected failures. A device with exactly one source is only asked for index 0. Any other
 * count passes the index through unchanged. VAPIX errors and NotSupportedException are logged and
 * turned into null. The fetch itself builds a VAPIX video source from the connection details and
 * hands it to the snapshot service with no cancellation.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using CameraCompanion.Cameras.CameraSnapshot;
using CameraCompanion.Devices.DeviceConnection;

namespace CameraCompanion.Cameras.AddCameras.Private
{
    internal class FetchCameraItemSnapshotService : IFetchCameraItemSnapshotService
    {
        private const int OneVideoSourceCount = 1;
        private const int VideoSourceStartIndex = 0;

        private readonly ICameraSnapshotService cameraSnapshotService;

        public FetchCameraItemSnapshotService(ICameraSnapshotService cameraSnapshotService)
        {
            this.cameraSnapshotService = cameraSnapshotService;
        }

#pragma warning disable AX1012 // Do not catch fatal exception
        [SuppressMessage("Axis.Analyzers", "AX1012:DoNotCatchFatalOrBoneheadExceptions", Justification = "BitmapImage.EndInit can throw NotSupportedException")]
#pragma warning restore AX1012 // Do not catch fatal exception
        public async Task<Stream?> TryGetSnapshotAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, uint videoSourceIndex, int videoSourceCount)
        {
            Parameter.RequiresNotNull(connectionInfo);
            Parameter.RequiresNotNull(credentials);

            try
            {
                // For example, count 1 with index 1 is rejected with a warning, while count 4 with
                // index 3, or count 1 with index 0, is fetched.
                if (videoSourceCount != OneVideoSourceCount || videoSourceIndex == VideoSourceStartIndex)
                {
                    return await FetchSnapshotAsync(connectionInfo, credentials, videoSourceIndex);
                }
                else
                {
                    Log.Warn("Snapshot unavailable. Video source index {0} is invalid for camera {1}.", videoSourceIndex, connectionInfo);
                }
            }
            catch (VapixException e)
            {
                Log.Warn("Failed to get image from {0}, {1}", connectionInfo, e);
            }
            catch (System.NotSupportedException e)
            {
                Log.Info("Invalid image format {0}", e);
            }

            // Reached both after the invalid-index warning and after either caught exception.
            return null;
        }

        private Task<Stream?> FetchSnapshotAsync(
            ConnectionInfo connectionInfo,
            NetworkCredential credentials,
            uint videoSourceIndex)
        {
            var vapixVideoSource = new VapixVideoSource(connectionInfo.Address, connectionInfo.Port, credentials, (int)videoSourceIndex, connectionInfo.SecurityMode);
            // CancellationToken.None means this request cannot be cancelled from here and runs
            // until the snapshot service completes or throws.
            return cameraSnapshotService.GetSnapshotAsync(vapixVideoSource, CancellationToken.None);
        }
    }
}
