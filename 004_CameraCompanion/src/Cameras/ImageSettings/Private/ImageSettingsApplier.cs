/*
 * Queues camera parameter changes and sends them in batches to the device of the selected camera,
 * pausing half a second after each batch. ApplyImageSettingsAsync merges new values into a shared
 * dictionary, where a later value for a key replaces an earlier one. It then either returns the
 * apply loop that is already running or starts a new one. The loop drains the dictionary, sends
 * the whole batch with a five-second timeout, waits out the pause and repeats until nothing is
 * pending. collectionLock guards the dictionary and applyLock guards the task field.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.Vapix;
using CameraCompanion.Common.Delay;
using CameraCompanion.Configuration;
using CameraCompanion.Devices.Parameters;

namespace CameraCompanion.Cameras.ImageSettings.Private
{
    [SingleInstance]
    internal class ImageSettingsApplier : IImageSettingsApplier
    {
        /// <summary>
        /// Pause after each batch; changes that arrive during it are merged and go out together in
        /// the next batch instead of as one request each.
        /// </summary>
        private static readonly TimeSpan ThrottlingTime = TimeSpan.FromMilliseconds(500);
        /// <summary>
        /// Limit for each request; a cancellation from this token is turned into a
        /// NoContactException in ApplyImageSettingsAsync.
        /// </summary>
        private static readonly TimeSpan RequestTimout = TimeSpan.FromSeconds(5);

        private readonly object collectionLock = new object();
        /// <summary>
        /// Pending values keyed by parameter name; setting a key twice before the next batch keeps
        /// only the latest value.
        /// </summary>
        private readonly IDictionary<string, string> imageSettings = new Dictionary<string, string>();
        private readonly ICameraSelectionService cameraSelectionService;
        private readonly IDeviceParamClient deviceParamClient;
        private readonly ICameraService cameraService;
        private readonly ITimeSource timeSource;
        private readonly IDelayService delayService;
        private readonly object applyLock = new object();
        /// <summary>
        /// Starts out completed, so the first signal launches a loop; it is replaced only under
        /// applyLock.
        /// </summary>
        private Task applyTask = Task.CompletedTask;

        public ImageSettingsApplier(
            ICameraSelectionService cameraSelectionService,
            IDeviceParamClient deviceParamClient,
            ICameraService cameraService,
            ITimeSource timeSource,
            IDelayService delayService)
        {
            this.cameraSelectionService = cameraSelectionService;
            this.deviceParamClient = deviceParamClient;
            this.cameraService = cameraService;
            this.timeSource = timeSource;
            this.delayService = delayService;
        }

        public Task ApplyImageSettingsAsync(NameValueCollection newImageSettings)
        {
            Parameter.RequiresNotNull(newImageSettings, nameof(newImageSettings));
            
            lock (this.collectionLock)
            {
                // Enumerating a NameValueCollection yields its keys, and its indexer returns a
                // key's values joined by commas, so a key with several values is stored as one
                // string.
                foreach (string key in newImageSettings)
                {
                    this.imageSettings[key] = newImageSettings[key];
                }
            }

            return SignalNewSettingsAvailableAsync();
        }

        /// <summary>
        /// Awaits the latest loop. A VapixException is logged and swallowed, so the caller resumes
        /// once the loop ends; exceptions of other types propagate.
        /// </summary>
        public async Task WaitForSettingsToBeAppliedAsync()
        {
            try
            {
                await this.applyTask;
            }
            catch (VapixException exception)
            {
                // exception will be handled elsewhere, just wait until all parameters have been sent.
                Log.Debug("Failed when applying image settings. {0}", exception);
            }
        }

        private Task SignalNewSettingsAvailableAsync()
        {
            lock (this.applyLock)
            {
                // A running loop checks for pending values again after each pause, so no second
                // loop is started; this keeps batches from being sent concurrently.
                if (!this.applyTask.IsCompleted)
                {
                    return this.applyTask;
                }

                this.applyTask = ApplyUntilNoMoreSettingsAsync();
                return this.applyTask;
            }
        }

        /// <summary>
        /// Example: A arrives and the loop sends A; B and C arrive during the 500 ms pause; the
        /// next pass sends B and C in one request, pauses, finds nothing and ends.
        /// </summary>
        private async Task ApplyUntilNoMoreSettingsAsync()
        {
            while (AnyImageSettings())
            {
                await ApplyImageSettingsAsync();
                await this.delayService.WaitAsync(ThrottlingTime);
            }
        }

        private bool AnyImageSettings()
        {
            lock (this.collectionLock)
            {
                return this.imageSettings.Any();
            }
        }

        private async Task ApplyImageSettingsAsync()
        {
            // The camera is looked up for each batch, so a change of selection between batches
            // sends the later batches to the newly selected camera.
            var camera = this.cameraService.GetCamera(this.cameraSelectionService.GetSelectedCamera());
            // Draining before the request means values that arrive while it runs stay pending for
            // the next pass.
            var newImageSettings = GetParametersAndClear();
            var tsc = this.timeSource.CreateCtsCanceledAfter(RequestTimout);
            string parameterList = string.Join(", ", newImageSettings.AllKeys.ToList());

            try
            {
                Log.Info($"ControlEvent - Change image settings {parameterList}.");
                await this.deviceParamClient.SetParametersAsync(camera.Device, newImageSettings, tsc.Token);
            }
            catch (OperationCanceledException)
            {
                // Ends the loop with a faulted task; values that are still pending stay in the
                // dictionary until a later call starts a new loop.
                throw new NoContactException(FormattableString.Invariant($"Request to set image settings parameters on {camera} timed out {parameterList}"));
            }
            finally
            {
                tsc.Dispose();
            }
        }

        private NameValueCollection GetParametersAndClear()
        {
            lock (this.collectionLock)
            {
                var settings = this.imageSettings.ToNameValueCollection();
                this.imageSettings.Clear();
                return settings;
            }
        }
    }
}
