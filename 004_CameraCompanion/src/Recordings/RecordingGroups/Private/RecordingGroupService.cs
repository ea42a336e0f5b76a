/*
 * Keeps the recording groups on a device in line with a camera, which always gets four groups:
 * high and low quality for continuous recording and for motion recording. Adding or updating lists
 * the device's existing groups once and builds the four expected requests from default stream
 * profiles, motion buffer settings and the installed motion detection app. It then creates the
 * missing groups and updates the rest. Validation builds the same requests and compares them field
 * by field with what the device reports, and deletion removes the four ids derived from the
 * camera.
 */
namespace CameraCompanion.Recordings.RecordingGroups.Private
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;

    using Axis.Core.Contracts;
    using Axis.Vapix.Recordings.RecordingGroups;
    using CameraCompanion.Cameras;
    using CameraCompanion.Devices;
    using CameraCompanion.Media.StreamProfiles;
    using CameraCompanion.Recordings.ActionRules;
    using CameraCompanion.Recordings.MotionDetection;
    using CameraCompanion.Wrappers.Vapix.RecordingGroups;
    using global::Common.Extensions;

    internal sealed class RecordingGroupService : IRecordingGroupService
    {
        /// <summary>
        /// Converts retention given in days into the hour-based value stored on groups, so 7 days
        /// becomes 168.
        /// </summary>
        private const int HoursPerDay = 24;
        /// <summary>
        /// Fallback motion post-duration; see CreateRecordingGroupRequestAsync for when it replaces
        /// the configured post buffer.
        /// </summary>
        private const int LongPostBuffer = 30000;

        private readonly IRecordingGroupClientWrapper recordingGroupClientWrapper;
        private readonly IDefaultStreamProfileService defaultStreamProfileService;
        private readonly IDefaultMotionBuffersSetting defaultMotionBuffersSetting;
        private readonly IVmdApplicationService vmdApplicationService;

        public RecordingGroupService(
            IRecordingGroupClientWrapper recordingGroupClientWrapper,
            IDefaultStreamProfileService defaultStreamProfileService,
            IDefaultMotionBuffersSetting defaultMotionBuffersSetting,
            IVmdApplicationService vmdApplicationService)
        {
            this.recordingGroupClientWrapper = recordingGroupClientWrapper;
            this.defaultStreamProfileService = defaultStreamProfileService;
            this.defaultMotionBuffersSetting = defaultMotionBuffersSetting;
            this.vmdApplicationService = vmdApplicationService;
        }

        /// <summary>
        /// The existing group list is fetched once and shared by every request. It supplies
        /// retention when retentionTimeInDays is null, and it decides between create and update.
        /// The motion app is read from camera.Device, while groups are listed on and written to
        /// onDevice.
        /// </summary>
        public async Task AddOrUpdateRecordingGroupsAsync(
            Device onDevice,
            Camera camera,
            int? retentionTimeInDays,
            bool isMultiplePortDevice,
            bool isMultipleViewDevice,
            CancellationToken ct)
        {
            Parameter.RequiresNotNull(onDevice);
            Parameter.RequiresNotNull(camera);

            var recordingGroups = await this.recordingGroupClientWrapper.ListRecordingGroupsAsync(onDevice, ct).ConfigureAwait(false);

            var requests = await this.CreateRecordingGroupRequestsAsync(
                                 camera,
                                 retentionTimeInDays,
                                 recordingGroups,
                                 await this.vmdApplicationService.GetInstalledVmdAsync(camera.Device, ct).ConfigureAwait(false),
                                 isMultiplePortDevice,
                                 isMultipleViewDevice);

            // The four create-or-update calls run concurrently. If any of them fails, the awaited
            // task faults, but the others may already have changed the device.
            await Task.WhenAll(requests.Select(r => this.AddOrUpdateRecordingGroupAsync(r, onDevice, recordingGroups, ct)));
        }

        public async Task DeleteRecordingGroupsAsync(Device onDevice, Camera camera, CancellationToken ct)
        {
            Parameter.RequiresNotNull(onDevice);
            Parameter.RequiresNotNull(camera);

            // Deletes the four ids derived from the camera one after another, without first
            // checking which of them exist on the device.
            var ids = CreateRecordingGroupIds(camera);
            foreach (var recordingGroupId in ids)
            {
                await this.recordingGroupClientWrapper.DeleteRecordingGroupAsync(onDevice, recordingGroupId, ct);
            }
        }

        /// <summary>
        /// Returns true only when the camera has exactly as many groups on the device as expected,
        /// and each expected group exists with matching description, stream options, nice name,
        /// durations and retention.
        /// </summary>
        public async Task<bool> HasValidRecordingGroupsAsync(
            Camera camera,
            IReadOnlyCollection<RecordingGroup> recordingGroups,
            bool isMultiplePortDevice,
            bool isMultipleViewDevice)
        {
            Parameter.RequiresNotNull(camera);

            // A null list and a list with no groups for this camera both count as invalid.
            if (recordingGroups == null)
            {
                return false;
            }

            // Filter the recording groups to only get the ones that relate to the camera
            var cameraRecordingGroups = recordingGroups
                                        .Where(
                                            rg =>
                                                {
                                                    // Ids that fail to parse and ids for other cameras
                                                    // are dropped, so groups belonging to anything else
                                                    // on the device do not affect the result.
                                                    return RecordingGroupId.TryParse(
                                                               rg.Id,
                                                               out var id) && id.IsIdForCamera(camera);
                                                })
                                        .ToReadOnlyList();

            if (cameraRecordingGroups.IsEmpty())
            {
                return false;
            }

            // Calculate what we expect the recording groups to look like - read only so that we don't make any changes accidentally
            var expectedRecordingGroups = await CreateRecordingGroupRequestsAsync(
                                        camera,
                                        null,
                                        cameraRecordingGroups,
                                        await this.vmdApplicationService.GetInstalledVmdAsync(camera.Device, CancellationToken.None),
                                        isMultiplePortDevice,
                                        isMultipleViewDevice);

            // If there are any missing recording groups, we're definitely invalid
            if (cameraRecordingGroups.Count != expectedRecordingGroups.Count)
            {
                return false;
            }

            // Expected requests were built with null retention, so each one takes its retention
            // from the device group with the same id, or 720 hours when there is none. Each
            // expected id is looked up here, because equal counts alone do not prove the ids
            // match.
            foreach (var request in expectedRecordingGroups)
            {
                var recordingGroupToCheck =
                    cameraRecordingGroups.FirstOrDefault(
                        rg =>
                            {
                                return rg.Id == request.Id;
                            });

                if (request == null || recordingGroupToCheck == null)
                {
                    return false;
                }

                // Durations are null for continuous groups, so a device value of 0 counts as
                // matching; for example, a continuous group reporting Preduration 0 passes.
                if (recordingGroupToCheck.Description != request.Description
                    || recordingGroupToCheck.StreamOptions != request.StreamOptions
                    || recordingGroupToCheck.NiceName != request.NiceName
                    || recordingGroupToCheck.Postduration != (request.Postduration ?? 0)
                    || recordingGroupToCheck.Preduration != (request.Preduration ?? 0)
                    || recordingGroupToCheck.RetentionTime != request.RetentionTime)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// SingleOrDefault throws if the existing list holds two groups with the same id. A new
        /// group is created with the request's own id and the fixed storage identifier below, and
        /// an existing one is updated in place.
        /// </summary>
        private async Task AddOrUpdateRecordingGroupAsync(UpdateRecordingGroupRequest request, Device device, IReadOnlyCollection<RecordingGroup> existingRecordingGroups, CancellationToken ct)
        {
            // If the recording group is not part of the existing recording groups, then create it
            var recordingGroup = existingRecordingGroups.SingleOrDefault(x => x.Id == request.Id);
            if (recordingGroup == null)
            {
                var createRequest = new CreateRecordingGroupRequest(
                    request.Description,
                    request.NiceName,
                    request.Preduration,
                    request.Postduration,
                    request.RetentionTime,
                    request.StreamOptions,
                    request.Id);
                await this.recordingGroupClientWrapper.CreateRecordingGroupAsync(device, createRequest, "HDD_DISK", ct);
                return;
            }

            // Otherwise the recording group already exist, so update it
            await this.recordingGroupClientWrapper.UpdateRecordingGroupAsync(device, request, ct);
        }

        /// <summary>
        /// Builds the query-style stream option string. For serial S1, profile name P and
        /// VideoSourceIndex 0 it yields device=S1&amp;streamprofile=P&amp;camera=1.
        /// </summary>
        private static string BuildStreamOptionsString(RecordingGroupId recordingGroupId, string streamProfileName)
        {
            var builder = new StringBuilder();
            builder.Append("device");
            builder.Append('=');
            builder.Append(recordingGroupId.SerialNumber);
            builder.Append('&');
            builder.Append("streamprofile");
            builder.Append('=');
            builder.Append(streamProfileName);
            builder.Append('&');
            builder.Append("camera");
            builder.Append('=');

            // The camera signifies which head should be used on the multiheaded product. We try to map the index of the
            // recording group to the index of the camera head on the camera.
            // The camera uses 1..n indexing instead of 0..n-1 so need to account for that
            builder.Append(recordingGroupId.VideoSourceIndex + 1);

            return builder.ToString();
        }

        /// <summary>
        /// Task.WhenAll keeps the input order, so the result lists requests in the same order as
        /// CreateRecordingGroupIds, while the profile name lookups run concurrently.
        /// </summary>
        private async Task<IReadOnlyCollection<UpdateRecordingGroupRequest>> CreateRecordingGroupRequestsAsync(
            Camera camera,
            int? retentionTimeInDays,
            IReadOnlyCollection<RecordingGroup> existingRecordingGroups,
            InstalledVmd installedVmd,
            bool isMultiplePortDevice,
            bool isMultipleViewDevice)
        {
            var createTasks = CreateRecordingGroupIds(camera)
                              .Select(
                                  recordingGroupId =>
                                      this.CreateRecordingGroupRequestAsync(
                                          recordingGroupId,
                                          camera,
                                          retentionTimeInDays,
                                          existingRecordingGroups,
                                          installedVmd,
                                          isMultiplePortDevice,
                                          isMultipleViewDevice));
            var requests = await Task.WhenAll(createTasks);
            return requests;
        }

        /// <summary>
        /// A lazy iterator, so each enumeration creates the four ids anew. Validation compares
        /// counts against this set, so it must list every group a camera should have.
        /// </summary>
        private static IEnumerable<RecordingGroupId> CreateRecordingGroupIds(Camera camera)
        {
            yield return RecordingGroupId.Create(camera, StreamProfileQuality.High, RecordingMode.Continuous);
            yield return RecordingGroupId.Create(camera, StreamProfileQuality.Low, RecordingMode.Continuous);
            yield return RecordingGroupId.Create(camera, StreamProfileQuality.High, RecordingMode.Motion);
            yield return RecordingGroupId.Create(camera, StreamProfileQuality.Low, RecordingMode.Motion);
        }

        private async Task<UpdateRecordingGroupRequest> CreateRecordingGroupRequestAsync(
            RecordingGroupId recordingGroupId,
            Camera camera,
            int? retentionTimeInDays,
            IEnumerable<RecordingGroup> existingRecordingGroups,
            InstalledVmd installedVmd,
            bool isMultiplePortDevice,
            bool isMultipleViewDevice)
        {
            // retentionTimeInDays are given as value by the caller, so we can trust it. If not use the one of existing recording group
            var exitingRecordingGroup = existingRecordingGroups.SingleOrDefault(rg => rg.Id == recordingGroupId);

            // Worked example: retentionTimeInDays 7 gives 168. Null with an existing group reuses
            // its RetentionTime. Null with no existing group, or one without retention, gives 30 *
            // 24 = 720.
            int? retentionTime;
            if (retentionTimeInDays.HasValue)
            {
                retentionTime = retentionTimeInDays.Value * HoursPerDay;
            }
            else
            {
                retentionTime = exitingRecordingGroup?.RetentionTime ?? 30 * HoursPerDay; // Default
            }

            var streamProfileName = await this.GetStreamProfileNameAsync(
                                        camera,
                                        recordingGroupId.Quality,
                                        isMultiplePortDevice,
                                        isMultipleViewDevice);

            var streamOptions = BuildStreamOptionsString(recordingGroupId, streamProfileName);

            // Continuous groups leave both durations null; only motion groups get buffers.
            int? preDuration = null;
            int? postDuration = null;
            if (recordingGroupId.RecordingMode == RecordingMode.Motion)
            {
                // The pre-buffer always comes from the motion buffer setting. The post-buffer
                // comes from the setting only when the installed motion app is Vmd4; otherwise the
                // long fallback applies.
                preDuration = this.defaultMotionBuffersSetting.Value.PreBuffer;
                postDuration = HasXInternalEventDurationConfigured(installedVmd) 
                    ? this.defaultMotionBuffersSetting.Value.PostBuffer 
                    : LongPostBuffer; // Time in seconds => 8.33 hours
                // Use a long postduration as a backup priority so that the recording group lasts until the action rule releases it
            }

            // Serial and video source index form the label used in the description and nice name.
            // For example, S1_0 gives the description Recording group for S1_0 and, for a
            // high-quality group, the nice name High S1_0.
            var serialNumber = camera.SerialNumber + '_' + camera.VideoSourceIndex;
            var request = new UpdateRecordingGroupRequest(
                recordingGroupId,
                $"Recording group for {serialNumber}",
                $"{recordingGroupId.Quality} {serialNumber}",
                preDuration,
                postDuration,
                retentionTime,
                streamOptions);

            return request;
        }

        /// <summary>
        /// Any quality other than High gets the default low profile name. Both lookups are keyed by
        /// serial, video source index and the multiple-port and multiple-view flags.
        /// </summary>
        private async Task<string> GetStreamProfileNameAsync(Camera camera, StreamProfileQuality quality, bool isMultiplePortDevice, bool isMultipleViewDevice)
        {
            return quality == StreamProfileQuality.High
                ? await this.defaultStreamProfileService.GetDefaultHighProfileNameAsync(
                      camera.SerialNumber,
                      camera.VideoSourceIndex,
                      isMultiplePortDevice,
                      isMultipleViewDevice)
                : await this.defaultStreamProfileService.GetDefaultLowProfileNameAsync(
                      camera.SerialNumber,
                      camera.VideoSourceIndex,
                      isMultiplePortDevice,
                      isMultipleViewDevice);
        }

        /// <summary>
        /// Only Vmd4 counts as having its own event duration; every other InstalledVmd value
        /// returns false.
        /// </summary>
        private static bool HasXInternalEventDurationConfigured(InstalledVmd installedVmd)
        {
            return installedVmd == InstalledVmd.Vmd4;
        }
    }
}
