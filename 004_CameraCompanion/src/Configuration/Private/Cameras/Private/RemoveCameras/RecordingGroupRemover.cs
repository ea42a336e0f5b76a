/*
 * Deletes recording groups for a camera on the recorder that holds its video, and only when
 * RemoveRecordings is set. ExecuteAsync returns early when the recorder is the camera itself,
 * since it then has nothing to delete on a separate recorder. Otherwise it asks whether the
 * recorder offers the "recording-group" API. If it does, groups are deleted concurrently for every
 * camera listed for the camera's device; if not, the case is just logged. Each path that completes
 * returns true.
 */
namespace CameraCompanion.Configuration.Private.Cameras.Private.RemoveCameras
{
    using System;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using CameraCompanion.Cameras;
    using CameraCompanion.Configuration.Operations.RemoveCameras;
    using CameraCompanion.Devices.Api;
    using CameraCompanion.Recordings.RecordedVideoProvider;
    using CameraCompanion.Recordings.RecordingGroups;

    /// <summary>
    /// A remover class that removes a recording group.
    /// </summary>
    internal class RecordingGroupRemover : IRemoveCameraOperation
    {
        private readonly IRecordedVideoProviderService recordedVideoProviderService;

        private readonly IApiService apiService;

        private readonly IRecordingGroupService recordingGroupService;

        private readonly ICameraService cameraService;

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordingGroupRemover"/> class.
        /// </summary>
        /// <param name="recordedVideoProviderService">The recorded video provider service.</param>
        /// <param name="apiService">The api service.</param>
        /// <param name="recordingGroupService">The recording group service.</param>
        /// <param name="cameraService">The camera service.</param>
        public RecordingGroupRemover(
            IRecordedVideoProviderService recordedVideoProviderService,
            IApiService apiService,
            IRecordingGroupService recordingGroupService,
            ICameraService cameraService)
        {
            this.recordedVideoProviderService = recordedVideoProviderService;
            this.apiService = apiService;
            this.recordingGroupService = recordingGroupService;
            this.cameraService = cameraService;
        }

        /// <inheritdoc />
        public OperationOrder OperationOrder => OperationOrder.RemoveRecordingGroups;

        /// <inheritdoc />
        public Task<bool> ShouldExecuteAsync(Camera camera, RemoveCameraOptions options)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));
            Parameter.RequiresNotNull(options, nameof(options));

            // Unlike the other removers' checks, this one ignores where recordings are stored and
            // depends only on the option.
            return Task.FromResult(options.RemoveRecordings);
        }

        /// <inheritdoc />
        public async Task<bool> ExecuteAsync(Camera camera, RemoveCameraOptions options, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));
            Parameter.RequiresNotNull(options, nameof(options));
            Log.Info($"Removing recording groups for camera {camera}");

            // The recorder is resolved from the camera's serial number. Its serial number is then
            // compared to decide whether recordings are on the camera itself.
            var rvp = this.recordedVideoProviderService.GetDevice(camera.SerialNumber);

            // Equal serial numbers mean recordings are kept on the camera, so there are no
            // recorder-side groups to delete.
            if (rvp.SerialNumber == camera.SerialNumber)
            {
                Log.Debug("Recordings stored on camera, no further action");
                return true;
            }

            // The API check receives the cancellation token, so cancelling can stop the step
            // before any deletion starts.
            if (await this.apiService.IsApiAvailableAsync(rvp, "recording-group", ct))
            {
                // Groups are deleted for all cameras listed for the same device, not only this
                // camera. A device listing three cameras yields three concurrent delete calls
                // against the recorder.
                await Task.WhenAll(this.cameraService.GetCamerasForDevice(camera.Device)
                    .Select(c => this.recordingGroupService.DeleteRecordingGroupsAsync(rvp, c, ct)));
            }
            else
            {
                Log.Debug($"Recorder {rvp} does not support recording group API, no further action");
            }

            return true;
        }
    }
}
