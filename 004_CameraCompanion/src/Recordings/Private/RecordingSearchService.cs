/*
 * Searches every known camera for recordings in a time interval. Each camera gets its own search
 * task, and the tasks are handed to subscribers through the SearchStarted event. Search itself
 * does not wait for them. A camera search retries after timeouts and turns connection,
 * authentication and protocol failures into a camera error status plus a result type. A successful
 * search builds the disk or group filter for the recording device, lists the recordings and keeps
 * only the serial's recordings on tunnel devices. It then converts each recording, corrects stop
 * times for clock difference and assigns a category from event-id prefixes.
 */
namespace CameraCompanion.Recordings.Private
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Core.Logging;
    using Axis.Vapix;
    using Axis.Vapix.Recordings;
    using CameraCompanion.Cameras;
    using CameraCompanion.Cameras.ErrorStatus;
    using CameraCompanion.Devices;
    using CameraCompanion.Devices.DeviceConnection;
    using CameraCompanion.Devices.ProductInfo;
    using CameraCompanion.Recordings.ActionRules;
    using CameraCompanion.Recordings.Playback.Scheduling;
    using CameraCompanion.Recordings.RecordedVideoProvider;
    using CameraCompanion.Recordings.Timeline;
    using global::Common.Extensions;

    internal class RecordingSearchService : IRecordingSearchService
    {
        /// <summary>
        /// Splits a frame rate given as "numerator:denominator", such as "30000:1001".
        /// </summary>
        private const char FrameRateSeparator = ':';

        private readonly ICameraService cameraService;
        private readonly IRecordingClient recordingClient;
        private readonly ITimeSource timeSource;
        /// <summary>
        /// The three action rule name settings hold the prefixes that ToRecordingCategory compares
        /// against recording event ids.
        /// </summary>
        private readonly IContinuousActionRuleNameSetting continuousActionRuleNameSetting;
        private readonly IMotionActionRuleNameSetting motionActionRuleNameSetting;
        private readonly ILowActionRuleNameSetting lowActionRuleNameSetting;
        private readonly ITimeDifferenceHelper timeDifferenceHelper;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;
        private readonly ICameraErrorService cameraErrorService;
        private readonly IConnectionStatusService connectionStatusService;
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;
        private readonly IRecordedVideoProviderService recordedVideoProviderService;
        private readonly IDeviceAttributesStore deviceAttributesStore;

        public RecordingSearchService(
            ICameraService cameraService,
            IRecordingClient recordingClient,
            ITimeSource timeSource,
            IContinuousActionRuleNameSetting continuousActionRuleNameSetting,
            IMotionActionRuleNameSetting motionActionRuleNameSetting,
            ILowActionRuleNameSetting lowActionRuleNameSetting,
            ITimeDifferenceHelper timeDifferenceHelper,
            IToVapixDeviceConverter toVapixDeviceConverter,
            ICameraErrorService cameraErrorService,
            IConnectionStatusService connectionStatusService,
            IDeviceConnectionInfoCache deviceConnectionInfoCache,
            IRecordedVideoProviderService recordedVideoProviderService,
            IDeviceAttributesStore deviceAttributesStore)
        {
            this.cameraService = cameraService;
            this.recordingClient = recordingClient;
            this.timeSource = timeSource;
            this.continuousActionRuleNameSetting = continuousActionRuleNameSetting;
            this.motionActionRuleNameSetting = motionActionRuleNameSetting;
            this.lowActionRuleNameSetting = lowActionRuleNameSetting;
            this.timeDifferenceHelper = timeDifferenceHelper;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
            this.cameraErrorService = cameraErrorService;
            this.connectionStatusService = connectionStatusService;
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
            this.recordedVideoProviderService = recordedVideoProviderService;
            this.deviceAttributesStore = deviceAttributesStore;
        }

        public event EventHandler<SearchStartedEventArgs> SearchStarted;

        /// <summary>
        /// Starts one search per camera and returns without awaiting any of them. Cameras whose
        /// recording device is in maintenance get no entry in the dictionary, so subscribers see
        /// only the cameras actually searched. Callers must read results from the tasks in
        /// SearchStartedEventArgs.
        /// </summary>
        public void Search(DateTimeInterval searchInterval, CancellationToken ct)
        {
            var tasks = new Dictionary<CameraId, Task<RecordingSearchResult>>();

            // The search time is taken once so that every camera's search and stop-time adjustment
            // uses the same reference instant.
            var searchTime = this.timeSource.GetUtcTime();
            foreach (var camera in this.cameraService.Cameras)
            {
                // The recording device may be a different device from the camera itself. Later
                // steps compare its serial number with the camera's to choose search options.
                var rvp = this.recordedVideoProviderService.GetDevice(camera.SerialNumber);

                if (this.connectionStatusService.HasStatus(rvp.SerialNumber, ConnectionStatus.InMaintenance))
                {
                    continue;
                }

                // Calling the async method starts the search at once. Assigning through the
                // indexer means a repeated camera id keeps only the last task.
                tasks[camera.Id] = this.SearchCameraRecordingsAsync(searchTime, searchInterval, camera, rvp, ct);
            }

            // The event is raised only after all tasks have been created, so subscribers receive
            // the complete set of searches together with the shared search time and interval.
            this.OnSearchStarted(new SearchStartedEventArgs(tasks, searchTime, searchInterval));
        }

        private void OnSearchStarted(SearchStartedEventArgs e)
        {
            Log.Info("Recording search started, Search interval: {0}", e.SearchInterval);
            this.SearchStarted?.Invoke(this, e);
        }

        /// <summary>
        /// Loops only while cancellation is not requested. Every catch except the timeout one
        /// returns a result, so the loop repeats only after a timeout. If cancellation is requested
        /// before the first attempt or between retries, the loop ends and the result is Ok with no
        /// recordings.
        /// </summary>
        private async Task<RecordingSearchResult> SearchCameraRecordingsAsync(
            DateTime searchTime,
            DateTimeInterval searchInterval,
            Camera camera,
            Device rvp,
            CancellationToken ct)
        {
            while (!ct.IsCancellationRequested)
            {
                try
                {
                    return await this.SearchIfCapableAsync(camera, rvp, searchTime, searchInterval, ct);
                }
                catch (NoContactException e)
                {
                    // The camera error service decides which result type a lost connection maps to
                    // for this camera.
                    var searchResultType = this.cameraErrorService.GetSearchResultTypeFromException(camera, e);
                    return new RecordingSearchResult(camera.Id, searchInterval, searchResultType);
                }
                catch (VapixException e) when (e.TryFindVapixAuthenticationException(out var authenticationException))
                {
                    // Catch clauses are tried from top to bottom. An exception that passes this
                    // authentication filter is handled here even if a later clause would also
                    // match it. The branch taken depends on the camera's current error status.
                    switch (this.cameraErrorService.GetStatus(camera))
                    {
                        case CameraErrorStatus.Database:
                        case CameraErrorStatus.Storage:
                        case CameraErrorStatus.Generic:
                            // Only a NoContactException whose inner WebException carries an HTTP
                            // 400 protocol error counts as a database write error. This holds only
                            // while the camera is already in the Database, Storage or Generic
                            // status.
                            if (authenticationException is NoContactException noContactException
                                && IsCameraDatabaseWriteError(noContactException))
                            {
                                // The Database status is set with an empty message, unlike the
                                // other branches, which pass the exception message.
                                this.cameraErrorService.SetStatus(camera, CameraErrorStatus.Database, "");
                            }
                            else
                            {
                                // Other 400's, for instance "Invalid selection in the request", are most likely not database errors
                                this.cameraErrorService.SetStatus(camera, CameraErrorStatus.Unhandled, e.Message);
                            }

                            break;
                        default:
                            this.cameraErrorService.SetStatus(camera, CameraErrorStatus.Unhandled, e.Message);
                            break;
                    }

                    Log.Info(
                        "Exception message:'{0}' related to viewer account during recording search on camera {1}",
                        e.Message,
                        camera.SerialNumber);
                    // Whichever status was set, the search result is CameraError, and no
                    // recordings are returned.
                    return new RecordingSearchResult(camera.Id, searchInterval, SearchResultType.CameraError);
                }
                catch (VapixTimeoutException e)
                {
                    Log.Warn(
                        e,
                        "Vapix timeout exception during recording search on camera {0}",
                        camera.SerialNumber);
                    // Waits one second before the loop tries again. Task.Delay throws when the
                    // token is cancelled during the wait, so a cancelled retry ends the task with
                    // that exception instead of returning a result.
                    await Task.Delay(TimeSpan.FromSeconds(1), ct);
                }
                catch (VapixForbiddenException)
                {
                    // The message comes from a resource string, not from the exception.
                    this.cameraErrorService.SetStatus(camera, CameraErrorStatus.Unhandled, Dewarp.Resources.Status.MessageCameraRequireAuthentication);
                    return new RecordingSearchResult(camera.Id, searchInterval, SearchResultType.CameraError);
                }
                catch (VapixException e)
                {
                    // This catch handles any VapixException not matched by an earlier clause. The
                    // camera is marked Unhandled with the exception text.
                    this.cameraErrorService.SetStatus(camera, CameraErrorStatus.Unhandled, e.Message);

                    Log.Warn(
                        e,
                        "Exception message:'{0}' during recording search on camera {1}",
                        e.Message,
                        camera.SerialNumber);

                    return new RecordingSearchResult(camera.Id, searchInterval, SearchResultType.CameraError);
                }
            }

            return new RecordingSearchResult(camera.Id, searchInterval, SearchResultType.Ok);
        }

        /// <summary>
        /// Returns true only when all three conditions hold: the inner exception is a WebException,
        /// its response is an HttpWebResponse, and the status is ProtocolError with HTTP 400. A
        /// missing response or a different inner exception gives false.
        /// </summary>
        private static bool IsCameraDatabaseWriteError(NoContactException e)
        {
            if (!(e.InnerException is WebException webException))
            {
                return false;
            }

            if (!(webException.Response is HttpWebResponse response))
            {
                return false;
            }

            return webException.Status == WebExceptionStatus.ProtocolError &&
                   response.StatusCode == HttpStatusCode.BadRequest;
        }

        /// <summary>
        /// Runs one search attempt: it fetches connection info, builds the video source, measures
        /// the clock difference, lists the recordings, then filters and converts them. Exceptions
        /// other than the handled not-found case propagate to SearchCameraRecordingsAsync, which
        /// decides whether to retry.
        /// </summary>
        private async Task<RecordingSearchResult> SearchIfCapableAsync(
            Camera camera,
            Device rvp,
            DateTime searchTime,
            DateTimeInterval searchInterval,
            CancellationToken ct)
        {
            // An interval that starts after the search time cannot contain recordings yet. For
            // example, a search at 10:00 for an interval starting at 10:05 returns Ok without
            // contacting the device.
            if (searchTime < searchInterval.Start)
            {
                Log.Info("Search is not relevant {0} < {1}", searchTime, searchInterval.Start);
                return new RecordingSearchResult(camera.Id, searchInterval, SearchResultType.Ok);
            }

            Log.Info("Starting search camera id: {0}", camera.Id);

            var deviceConnectionInfo = await deviceConnectionInfoCache.GetAsync(rvp);
            var videoSource = toVapixDeviceConverter.ToVapixVideoSource(camera, deviceConnectionInfo, rvp.Credentials);

            IEnumerable<VapixRecording> vapixRecordings;
            // The clock difference is measured once per camera and is then applied to every
            // recording from this search.
            var timeDifference = await this.timeDifferenceHelper.GetTimeDifferenceAsync(rvp, ct);
            try
            {
                vapixRecordings =
                    await this.recordingClient.ListRecordingsAsync(
                        videoSource,
                        await this.CreateSearchOptionsAsync(searchInterval, rvp, camera),
                        ct);
            }
            catch (VapixProtocolException e) when (e.IsNotFatal() && e.IsWebExceptionWithHttpStatusNotFound())
            {
                // A non-fatal protocol error with HTTP 404 is treated as a camera without storage,
                // so the result is Ok, not a camera error.
                Log.Info(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        $"Could not fetch recordings for camera {camera}, most likely because it"
                        + " has no storage. Cancelling search and returning status OK with an empty list of recordings."));
                return new RecordingSearchResult(camera.Id, searchInterval, SearchResultType.Ok);
            }

            vapixRecordings = await this.FilterOnSerialNumberIfTunnelDeviceAsync(camera, vapixRecordings);

            // TryConvertRecording returns null for recordings it skips, and those are removed
            // before TrimOverlappingRecordings runs. ToList runs the whole pipeline here. A
            // frame-rate parse exception therefore surfaces at this point, outside the not-found
            // catch.
            var recordings =
                vapixRecordings
                    .Select(vapixRecording => this.TryConvertRecording(vapixRecording, searchTime, timeDifference))
                    .Where(recording => recording != null)
                    .TrimOverlappingRecordings()
                    .ToList();

            Log.Info("Search successful on camera {0}. Found {1} recordings; Search interval: {2}", camera.Id, recordings.Count, searchInterval);
            return new RecordingSearchResult(camera.Id, searchInterval, recordings);
        }

        /// <summary>
        /// The device is asked for a disk id or a recording group, never both. When the recording
        /// device is the camera itself, the disk id is the one-based video source index, so index 0
        /// gives "1".
        /// </summary>
        private async Task<SearchOptions> CreateSearchOptionsAsync(
            DateTimeInterval searchInterval,
            Device rvp,
            Camera camera)
        {
            string rvpDiskId = null;
            string fallbackRecordingGroup = null;

            // The camera records to another device. That device's attributes are looked up as
            // ProductType.PritaRo.
            if (rvp.SerialNumber != camera.SerialNumber)
            {
                var deviceAttributes =
                    await this.deviceAttributesStore.GetDeviceAttributesAsync(rvp, ProductType.PritaRo);
                var hasDiskCapabilities = deviceAttributes.HasDiskCapabilities;
                // For a camera with serial ABC and VideoSourceIndex 0, the disk id is "ABC:1".
                // Without disk capabilities the disk id stays null and the group becomes
                // "storage_ABC".
                rvpDiskId = hasDiskCapabilities ? $"{camera.SerialNumber}:{camera.VideoSourceIndex + 1}" : null;
                fallbackRecordingGroup =
                    hasDiskCapabilities ? null : "storage_" + camera.SerialNumber;
            }
            else
            {
                rvpDiskId = (camera.VideoSourceIndex + 1).ToString(CultureInfo.InvariantCulture);
            }

            return new SearchOptions(
                startTime: searchInterval.Start,
                endTime: searchInterval.End,
                recordingGroup: fallbackRecordingGroup,
                limit: null,
                offset: null,
                recursive: null,
                sourceFilter: null,
                diskId: rvpDiskId);
        }

        /// <summary>
        /// On tunnel devices, only recordings whose DiskId contains the camera's serial number are
        /// kept. The check is an ordinal, case-sensitive Contains. The tunnel check uses
        /// camera.Device, while listing used the recording device.
        /// </summary>
        private async Task<IEnumerable<VapixRecording>> FilterOnSerialNumberIfTunnelDeviceAsync(
            Camera camera,
            IEnumerable<VapixRecording> vapixRecordings)
        {
            if (await this.IsTunnelDeviceAsync(camera.Device))
            {
                var filteredVapixRecordings =
                    vapixRecordings.Where(r => r.DiskId.Contains(camera.SerialNumber)).ToList();
                return filteredVapixRecordings;
            }

            return vapixRecordings;
        }

        /// <summary>
        /// Returns null to skip a recording that lacks start times or video info, has Invalid
        /// status or has no positive duration. A malformed frame rate throws instead, which fails
        /// the camera's whole search instead of skipping one recording.
        /// </summary>
        private Recording TryConvertRecording(
            VapixRecording vapixRecording,
            DateTime searchTime,
            TimeSpan timeDifference)
        {
            if (vapixRecording.StartTime == null || vapixRecording.StartTimeLocal == null
                || vapixRecording.VideoInfo == null || vapixRecording.Status == RecordingStatus.Invalid)
            {
                Log.Warn("Recording: {0} is invalid", vapixRecording.RecordingId);
                return null;
            }

            var startTime = vapixRecording.StartTime.Value;
            var startTimeLocal = vapixRecording.StartTimeLocal.Value;
            var stopTimeButPossiblyNotAdjusted = vapixRecording.StopTime;

            // When the device reports no stop time, TimeDifferenceHelper derives one from the
            // search time and the clock difference. Otherwise the reported stop time is used as it
            // is.
            var stopTime = this.timeDifferenceHelper.GetAdjustedStopTime(
                searchTime, 
                startTime, 
                startTimeLocal, 
                stopTimeButPossiblyNotAdjusted, 
                timeDifference);

            // A stop time equal to or before the start time gives zero or negative duration, and
            // such recordings are dropped.
            if (stopTime - startTime <= TimeSpan.Zero)
            {
                Log.Warn("Recording without duration found - ignoring");
                return null;
            }

            var frameRateSplit = vapixRecording.VideoInfo.FrameRate.Split(FrameRateSeparator);
            // The frame rate needs exactly two parts that both parse as floats under the current
            // culture. For example, "30000:1001" gives 30000 / 1001, about 29.97 frames per
            // second.
            if (frameRateSplit.Length != 2 || !float.TryParse(frameRateSplit[0], out var numerator) ||
                !float.TryParse(frameRateSplit[1], out var denominator))
            {
                throw new VapixProtocolException(
                    "Error parsing FrameRate. Invalid format: "
                    + vapixRecording.VideoInfo.FrameRate);
            }

            return new Recording(
                vapixRecording.RecordingId, 
                vapixRecording.DiskId, 
                vapixRecording.VideoInfo.Width, 
                vapixRecording.VideoInfo.Height, 
                numerator / denominator, 
                startTime, 
                stopTime,
                this.ToRecordingCategory(vapixRecording.EventId),
                vapixRecording.Status, 
                vapixRecording.Locked);
        }

        /// <summary>
        /// The prefixes are checked in the order continuous, motion, then low, ignoring case. The
        /// first match wins, so an event id that matches two prefixes gets the earlier category. An
        /// event id with no matching prefix gets Unknown.
        /// </summary>
        private RecordingCategory ToRecordingCategory(string eventId)
        {
            if (eventId.StartsWith(
                this.continuousActionRuleNameSetting.Value,
                StringComparison.OrdinalIgnoreCase))
            {
                return RecordingCategory.Continuous;
            }

            if (eventId.StartsWith(this.motionActionRuleNameSetting.Value, StringComparison.OrdinalIgnoreCase))
            {
                return RecordingCategory.Motion;
            }

            if (eventId.StartsWith(this.lowActionRuleNameSetting.Value, StringComparison.OrdinalIgnoreCase))
            {
                return RecordingCategory.Low;
            }

            return RecordingCategory.Unknown;
        }

        private async Task<bool> IsTunnelDeviceAsync(Device device)
        {
            var connectionInfo = await this.deviceConnectionInfoCache.GetAsync(device);
            // A device counts as tunnelled when its cached connection info has a non-null Tunnel.
            return connectionInfo.Tunnel != null;
        }
    }
}
