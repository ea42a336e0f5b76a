/*
 * Fetches a snapshot stream for one video source and returns null instead of throwing for the
 * failures it handles. It converts the connection info, credentials and index into a VAPIX video
 * source and passes that to the camera snapshot service. CameraItemViewModel treats a null result
 * as a missing snapshot.
 */
namespace CameraCompanion.Cameras.AddCameras.Items.Private
{
    using System;
    using System.IO;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using CameraSnapshot;
    using Devices.DeviceConnection;
    using Axis.Vapix;

    internal class FetchCameraItemSnapshotService : IFetchCameraItemSnapshotService
    {
        private const int OneVideoSourceCount = 1;
        private const int VideoSourceStartIndex = 0;
        private readonly ICameraSnapshotService cameraSnapshotService;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        public FetchCameraItemSnapshotService(ICameraSnapshotService cameraSnapshotService, IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.cameraSnapshotService = cameraSnapshotService;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        public async Task<Stream> TryGetSnapshotAsync(ConnectionInfo connectionInfo,
            NetworkCredential credentials, uint videoSourceIndex, int videoSourceCount)
        {
            Parameter.RequiresNotNull(connectionInfo);
            Parameter.RequiresNotNull(credentials);

            try
            {
                // The fetch is skipped only for a single-source camera with a nonzero index. For
                // example, count 1 with index 0 fetches, count 1 with index 2 logs and returns
                // null, and count 3 with index 2 fetches. A count of 0 also fetches.
                if (videoSourceCount != OneVideoSourceCount || videoSourceIndex == VideoSourceStartIndex)
                {
                    return await FetchSnapshotAsync(connectionInfo, credentials, videoSourceIndex);
                }

                Log.Warn("Snapshot unavailable. Video source index {0} is invalid for camera {1}.", videoSourceIndex, connectionInfo);
            }
            catch (VapixException ex)
            {
                Log.Warn("Failed to get image from {0}, {1}", connectionInfo, ex);
            }
            catch (NotSupportedException ex)
            {
                Log.Info("Invalid image format {0}", ex);
            }

            return null;
        }

        private Task<Stream> FetchSnapshotAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, uint videoSourceIndex)
        {
            var vapixVideoSource = toVapixDeviceConverter.ToVapixVideoSource(connectionInfo, credentials, videoSourceIndex);
            // Passing CancellationToken.None means this request cannot be cancelled from here.
            return cameraSnapshotService.GetSnapshotAsync(vapixVideoSource, CancellationToken.None);
        }
    }
}
