/*
 * Keeps one task per camera that resolves to the camera's PTZ capabilities and resolutions, filled
 * in the background and retried after device errors. Camera-collection events drive it: additions
 * and changes start a fresh fetch, and removals cancel and drop the entry. Each fetch reads the
 * serial number, PTZ capabilities and resolutions from the device, and it faults if the serial
 * differs from the one recorded for the camera. A VAPIX failure replaces the camera's entry with a
 * new pending task that fetches again after the reconnect interval, so later callers of
 * GetParametersAsync wait for the retry. The dictionary is only touched while syncRoot is held.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.Core.Threading;
using Axis.Vapix;
using Axis.Vapix.Ptz;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.CameraServiceChanges;
using CameraCompanion.Media.StreamProfiles.Resolutions;
using SystemParameters = Axis.Vapix.Parameters.Properties.System;

namespace CameraCompanion.Devices.Parameters.Private
{
    [SingleInstance]
    internal class DeviceParametersCache : IDeviceParametersCache
    {
        /// <summary>
        /// Seconds to wait before retrying a fetch that failed with a VapixException; the
        /// constructor turns it into a TimeSpan.
        /// </summary>
        private const double DefaultReconnectInterval = 10.0;
        /// <summary>
        /// Guards parameterTasks, which event callbacks, callers and fetch continuations all read
        /// and write.
        /// </summary>
        private readonly object syncRoot = new object();
        private readonly IDeviceParamClient paramClient;
        private readonly IPtzClient ptzClient;
        private readonly TimeSpan reconnectInterval;
        private readonly IResolutionsService resolutionsService;
        private readonly ICameraService cameraService;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;
        /// <summary>
        /// Holds the current task for each known camera; GetParametersAsync treats a camera missing
        /// here as removed.
        /// </summary>
        private readonly Dictionary<CameraId, CancelableTask> parameterTasks;
        /// <summary>
        /// Only the serial number is requested, and it is used just to check that the expected
        /// device answered.
        /// </summary>
        private readonly IList<string> requestParameters = new List<string>
        {
            SystemParameters.SerialNumber
        };

        public DeviceParametersCache(
            IDeviceParamClient paramClient,
            IPtzClient ptzClient,
            IResolutionsService resolutionsService,
            ICameraService cameraService,
            ICameraChangedService cameraChangedService,
            IToVapixDeviceConverter toVapixDeviceConverter,
            double reconnectInterval = DefaultReconnectInterval)
        {
            // Rejects zero or negative intervals before anything is stored.
            Parameter.Requires(reconnectInterval > 0.0);

            this.paramClient = paramClient;
            this.ptzClient = ptzClient;
            this.resolutionsService = resolutionsService;
            this.cameraService = cameraService;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
            this.reconnectInterval = TimeSpan.FromSeconds(reconnectInterval);

            this.parameterTasks = new Dictionary<CameraId, CancelableTask>();

            // Removed cameras lose their entry, while added or changed cameras get a new fetch
            // that replaces any existing entry.
            cameraChangedService.CameraCollectionChanged
                .Where(c => c.Action == CameraCollectionChangedAction.Removed)
                .Subscribe(c => this.RemoveCameras(c.Cameras));
            cameraChangedService.CameraCollectionChanged
                .Where(c => c.Action == CameraCollectionChangedAction.Changed ||
                            c.Action == CameraCollectionChangedAction.Added)
                .Subscribe(c => this.Refresh(c.Cameras));
        }

        /// <summary>
        /// Returns the stored task without waiting, so callers share one fetch per camera; an
        /// unknown camera id yields an already faulted task carrying CameraRemovedException rather
        /// than a thrown exception.
        /// </summary>
        public Task<CachedParameters> GetParametersAsync(CameraId cameraId)
        {
            lock (this.syncRoot)
            {
                if (this.parameterTasks.TryGetValue(cameraId, out var taskWithToken))
                {
                    return taskWithToken.Task;
                }
                else
                {
                    return TaskBuilder.FromException<CachedParameters>(
                        new CameraRemovedException("Camera removed", null));
                }
            }
        }

        /// <summary>
        /// Starts a new fetch and overwrites the camera's entry, so later callers get the new task,
        /// while callers already holding the old task keep it.
        /// </summary>
        public void Refresh(Camera camera)
        {
            lock (this.syncRoot)
            {
                this.CreateCameraTask(camera.Id, CancellationToken.None);
            }
        }

        private void Refresh(IEnumerable<Camera> cameras)
        {
            foreach (var camera in cameras)
            {
                this.Refresh(camera);
            }
        }

        private void RemoveCameras(IEnumerable<Camera> cameras)
        {
            // Read before the lock is taken; a camera still present in this list is treated as
            // added again.
            var existingCameras = this.cameraService.Cameras;
            lock (this.syncRoot)
            {
                foreach (var camera in cameras)
                {
                    // This case occurs when a camera is first removed and then added again in quick
                    // succession.
                    if (existingCameras.Contains(camera))
                    {
                        Log.Debug("Avoid removing cache for camera that has been added again: {0}", camera);
                        continue;
                    }

                    if (this.parameterTasks.TryGetValue(camera.Id, out var taskWithToken))
                    {
                        // Cancelling stops a pending retry delay and marks the entry as cancelled,
                        // so a failing fetch does not schedule another retry.
                        taskWithToken.CancellationTokenSource.Cancel();
                        this.parameterTasks.Remove(camera.Id);
                    }
                }
            }
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope",
            Justification = "No need to dispose CancellationTokenSource.")]
        private void CreateCameraTask(CameraId cameraId, CancellationToken ct)
        {
            // Linked to ct, which Refresh passes as CancellationToken.None, so in practice only
            // RemoveCameras cancels this source.
            var cts = CancellationTokenSource.CreateLinkedTokenSource(ct);
            // The entry is stored before the fetch starts, so a VapixException thrown early in the
            // fetch already finds this entry when deciding whether to retry.
            this.CreateCameraTaskSource(cameraId, cts)
                .TrySetOutcome(this.StartGetCameraParametersAsync(cameraId, cts.Token));
        }

        private async Task<CachedParameters> StartGetCameraParametersAsync(CameraId cameraId, CancellationToken ct)
        {
            var camera = this.cameraService.TryGetCamera(cameraId);
            try
            {
                var device = await this.toVapixDeviceConverter.ToVapixCameraAsync(camera);
                Log.Info("Start get camera parameters on {0}:{1} ", device.Address, device.Port);

                // Requested with Viewer rights; the steps run one after another, and a
                // VapixException from any of them leads to the retry path below.
                var parameters = await this.paramClient.GetParametersAsync(camera.Device, UserGroup.Viewer, this.requestParameters, ct);
                var ptzCapabilities = await this.GetPtzCapabilitiesAsync(camera, device, ct);
                var resolutions = await this.resolutionsService.GetResolutionsAsync(device, ct);
                return ParseParameters(camera, parameters, ptzCapabilities, resolutions);
            }
            catch (VapixException e)
            {
                Log.Warn("{0} Exception from device {1}", e.GetType(), cameraId);
                // Checks whichever entry is current for the camera, so a camera whose token was
                // cancelled by removal is not retried.
                lock (this.syncRoot)
                {
                    if (this.parameterTasks.TryGetValue(cameraId, out var cancelableTask) &&
                        !cancelableTask.CancellationTokenSource.IsCancellationRequested)
                    {
                        // The retry replaces the entry synchronously, before its delay, so new
                        // callers wait on the retry while this attempt's task still faults with
                        // the rethrown exception.
                        this.RetryGetCameraParametersAsync(cameraId, cancelableTask).FailOnFaulted();
                    }
                    else
                    {
                        Log.Warn("Not retrying - camera {0} removed", camera);
                    }

                    // Rethrown so this attempt's task source faults; the continuation attached in
                    // CreateCameraTaskSource ignores VapixException.
                    throw;
                }
            }
        }

        /// <summary>
        /// Reuses the entry's CancellationTokenSource, so removing the camera during the delay ends
        /// the retry chain; each failed attempt schedules the next one through the catch in
        /// StartGetCameraParametersAsync.
        /// </summary>
        private async Task RetryGetCameraParametersAsync(CameraId cameraId, CancelableTask cancelableTask)
        {
            var cts = cancelableTask.CancellationTokenSource;
            var taskSource = this.CreateCameraTaskSource(cameraId, cts);
            try
            {
                await Task.Delay(this.reconnectInterval, cts.Token);
                taskSource.TrySetOutcome(
                    this.StartGetCameraParametersAsync(cameraId, cts.Token));
            }
            catch (OperationCanceledException)
            {
                Log.Info("Camera removed {0}", cameraId);
                // Cancellation during the delay completes the pending task with
                // CameraRemovedException, so callers waiting on it are released.
                taskSource.TrySetException(new CameraRemovedException(null, null));
            }
        }

        private TaskCompletionSource<CachedParameters> CreateCameraTaskSource(CameraId cameraId,
            CancellationTokenSource cts)
        {
            // The continuation ignores cancellation, VAPIX errors and camera removal as expected
            // outcomes, so only other exception types reach FailOnFaulted.
            var taskSource = new TaskCompletionSource<CachedParameters>();
            ((Task)taskSource.Task).Then(() => { })
                .Catch().Exception<OperationCanceledException>(ex => { })
                .Catch().Exception<VapixException>(ex => { })
                .Catch().Exception<CameraRemovedException>(ex => { })
                .FailOnFaulted();

            // Overwrites any earlier entry for this camera without cancelling its token or
            // completing its task.
            this.parameterTasks[cameraId] = new CancelableTask(taskSource.Task, cts);
            return taskSource;
        }

        private async Task<PtzCapabilities> GetPtzCapabilitiesAsync(Camera camera, VapixCamera device, CancellationToken ct)
        {
            Log.Info("Get PTZ capabilities on {0}:{1} ", device.Address, device.Port);
            try
            {
                return await this.ptzClient.GetPtzCapabilitiesAsync(device, ct);
            }
            catch (VapixException e)
            {
                Log.Info("Failed to get PTZ, camera {0}, error: {1}", camera.Id, e.Message);
                // An HTTP 500 is rethrown so the whole fetch is retried later; any other VAPIX
                // error is taken to mean the camera has no PTZ support.
                if (IsInternalServerError(e))
                {
                    Log.Info("Camera could be starting retry camera {0}, error: {1}", camera.Id, e.Message);
                    throw;
                }

                // The fetch still succeeds in this case, with all three capabilities set to false.
                return new PtzCapabilities(false, false, false);
            }
        }

        private static CachedParameters ParseParameters(Camera camera, NameValueCollection parameters, PtzCapabilities ptzCapabilities, IEnumerable<Resolution> resolutions)
        {
            Log.Info("Retrieved parameters for {0}.", camera);
            string serialNumber = GetSerialNumber(parameters);
            // The device value is upper-cased, so camera.SerialNumber must already be upper case
            // to match; a missing parameter gives null, which fails the check unless the stored
            // serial is null too.
            if (serialNumber != camera.SerialNumber)
            {
                Log.Warn("Expected serial {0}, was {1}", camera.SerialNumber, serialNumber);
                // A different device answering at the camera's address faults the task with
                // NoContactException.
                throw new NoContactException("A different camera has responded.", null);
            }

            return new CachedParameters(resolutions, ptzCapabilities);
        }

        private static bool IsInternalServerError(VapixException e)
        {
            // Only an inner WebException carrying an HttpWebResponse can qualify; a failure with
            // no response, such as a timeout, returns false.
            var webException = e.InnerException as WebException;
            var httpWebResponse = webException?.Response as HttpWebResponse;
            if (httpWebResponse == null)
            {
                return false;
            }

            return (int) httpWebResponse.StatusCode == 500;
        }

        private static string GetSerialNumber(NameValueCollection parameters)
        {
            // Null when the device did not return the parameter.
            return parameters[SystemParameters.SerialNumber]?.ToUpperInvariant();
        }

        /// <summary>
        /// Pairs the task handed to callers with the token source that removal cancels; a retry
        /// reuses the same source with a new task.
        /// </summary>
        private class CancelableTask
        {
            public CancelableTask(Task<CachedParameters> task, CancellationTokenSource cts)
            {
                this.Task = task;
                this.CancellationTokenSource = cts;
            }

            public Task<CachedParameters> Task { get; }

            public CancellationTokenSource CancellationTokenSource { get; }
        }
    }
}
