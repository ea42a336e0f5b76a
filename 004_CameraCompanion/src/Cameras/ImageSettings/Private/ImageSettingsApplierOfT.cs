/*
 * Batches image setting changes and sends them through the injected persister of type T, one loop
 * at a time. Values merge into a shared dictionary; the loop drains it, sends each batch with a
 * ten-second timeout, and pauses half a second before it checks again. When no camera is selected,
 * or the selected one cannot be found, a pass sends nothing and leaves the values pending.
 * collectionLock guards the pending values and applyLock guards the loop task.
 */
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using CameraCompanion.Common.Delay;
using CameraCompanion.Configuration;
using Common.Extensions;
using Axis.Vapix;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using static Axis.Core.Contracts.Parameter;

namespace CameraCompanion.Cameras.ImageSettings.Private
{
    [SingleInstance]
    internal class ImageSettingsApplier<T> : IImageSettingsApplier<T> where T : IImageSettingsPersister
    {
        /// <summary>
        /// Pause after each batch, so changes that arrive meanwhile go out together in the next
        /// one.
        /// </summary>
        private static readonly TimeSpan ThrottlingTime = TimeSpan.FromMilliseconds(500);

        private static readonly TimeSpan RequestTimout = TimeSpan.FromSeconds(10);

        private readonly object collectionLock = new object();

        /// <summary>
        /// Pending values by parameter name; a later write to a key overwrites the earlier one
        /// until the dictionary is drained.
        /// </summary>
        private readonly IDictionary<string, string> imageSettings = new Dictionary<string, string>();

        private readonly ICameraSelectionService cameraSelectionService;

        private readonly IImageSettingsPersister imageSettingsPersister;

        private readonly ICameraService cameraService;

        private readonly ITimeSource timeSource;

        private readonly IDelayService delayService;

        private readonly object applyLock = new object();

        /// <summary>
        /// Starts out completed, so the first signal starts a loop; it is replaced only under
        /// applyLock.
        /// </summary>
        private Task applyTask = Task.CompletedTask;

        public ImageSettingsApplier(ICameraSelectionService cameraSelectionService,
            T imageSettingsPersister,
            ICameraService cameraService,
            ITimeSource timeSource,
            IDelayService delayService)
        {
            this.cameraSelectionService = cameraSelectionService;
            this.imageSettingsPersister = imageSettingsPersister;
            this.cameraService = cameraService;
            this.timeSource = timeSource;
            this.delayService = delayService;
        }

        /// <summary>
        /// The values are merged before signalling, so a loop that is already running finds them on
        /// its next pass.
        /// </summary>
        public Task ApplyImageSettingsAsync(NameValueCollection newImageSettings)
        {
            RequiresNotNull(newImageSettings);

            lock (collectionLock)
            {
                foreach (string key in newImageSettings)
                {
                    imageSettings[key] = newImageSettings[key];
                }
            }

            return SignalNewSettingsAvailableAsync();
        }

        /// <summary>
        /// Only a VapixException is logged and swallowed here; other failures of the loop propagate
        /// to the caller.
        /// </summary>
        public async Task WaitForSettingsToBeAppliedAsync()
        {
            try
            {
                await applyTask;
            }
            catch (VapixException vapixException)
            {
                Log.Debug($"Failed when applying image settings. {vapixException}");
            }
        }

        private Task SignalNewSettingsAvailableAsync()
        {
            lock (applyLock)
            {
                // Reusing the running loop means this instance never has more than one request in
                // flight.
                if (!applyTask.IsCompleted)
                {
                    return applyTask;
                }

                applyTask = ApplyUntilNoMoreSettingsAsync();
                return applyTask;
            }
        }

        private async Task ApplyUntilNoMoreSettingsAsync()
        {
            while (AnyImageSettings())
            {
                await ApplyImageSettingsAsync();
                await delayService.WaitAsync(ThrottlingTime);
            }
        }

        private bool AnyImageSettings()
        {
            lock (collectionLock)
            {
                return imageSettings.Any();
            }
        }

        private async Task ApplyImageSettingsAsync()
        {
            var cameraId = cameraSelectionService.SelectedCamera;
            // Returning without draining keeps the values pending, so the loop passes again after
            // each pause and keeps retrying every half second until a selected camera is found.
            if (cameraId == CameraId.None || !cameraService.TryGetCamera(cameraId, out var camera))
            {
                return;
            }

            // Values are drained only once there is a camera to send them to, so nothing is
            // dropped while there is no target.
            var currentSettings = GetParametersAndClear();
            var cts = timeSource.CreateCtsCanceledAfter(RequestTimout);
            string parameterList = string.Join(", ", currentSettings.AllKeys.ToList());
            try
            {
                Log.Info($"ControlEvent - Change image settings {parameterList}.");
                await imageSettingsPersister.SetParametersAsync(camera, currentSettings, cts.Token);
            }
            catch (OperationCanceledException)
            {
                // The timeout ends the loop with a faulted task. The values of this batch were
                // already drained, so only values added later remain for the next loop.
                throw new NoContactException(FormattableString.Invariant($"Request to set image settings parameters on {camera} timed out {parameterList}"));
            }
            finally
            {
                // Disposes the timeout source whether the request succeeded, timed out or failed.
                cts.Dispose();
            }
        }

        private NameValueCollection GetParametersAndClear()
        {
            lock (collectionLock)
            {
                var res = imageSettings.ToNameValueCollection();
                imageSettings.Clear();
                return res;
            }
        }
    }
}
