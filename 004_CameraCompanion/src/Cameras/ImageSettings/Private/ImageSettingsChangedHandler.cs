/*
 * Applies a batch of image setting changes through the applier for persister T and reacts to the
 * result. On success it publishes a VideoNeedsReloadNotification through the mediator when the
 * caller marks the settings as needing it. On a VapixException it logs the failure, calls the
 * caller's revert action only when the batch holds a key not already recorded, and reports the
 * error. firstImageSettings, guarded by collectionLock, holds keys recorded by ShouldRevertOnError
 * until they are removed.
 */
using Axis.Core.Logging;
using Common.Mediating;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading.Tasks;
using static Axis.Core.Contracts.Parameter;

namespace CameraCompanion.Cameras.ImageSettings.Private
{
    internal class ImageSettingsChangedHandler<T> where T : IImageSettingsPersister
    {
        private readonly IImageSettingsApplier<T> imageSettingsApplier;

        private readonly IImageSettingsErrorHandler imageSettingsErrorHandler;

        private readonly IMediator mediator;

        /// <summary>
        /// Keys whose change is recorded as in progress; they are removed after a successful apply
        /// or after a revert.
        /// </summary>
        private readonly IList<string> firstImageSettings = new List<string>();

        private readonly object collectionLock = new object();

        public ImageSettingsChangedHandler(IImageSettingsApplier<T> imageSettingsApplier, IImageSettingsErrorHandler imageSettingsErrorHandler, IMediator mediator)
        {
            this.imageSettingsApplier = imageSettingsApplier;
            this.imageSettingsErrorHandler = imageSettingsErrorHandler;
            this.mediator = mediator;
        }

        public async Task HandleImageSettingsChangedAsync(NameValueCollection imageSettings, bool settingsRequireVideoReload, Action revertImageSettingsAction)
        {
            RequiresNotNull(imageSettings);
            RequiresNotNull(revertImageSettingsAction);

            // Evaluated before applying, so the keys are recorded while the request is
            // outstanding.
            var revertOnError = ShouldRevertOnError(imageSettings);
            try
            {
                // Awaits the applier's shared loop task, so a VapixException from any batch of
                // that loop can surface here.
                await imageSettingsApplier.ApplyImageSettingsAsync(imageSettings);
                RemoveFirstImageSettings(imageSettings);

                if (settingsRequireVideoReload)
                {
                    mediator.NotifyNewData(new VideoNeedsReloadNotification());
                }
            }
            catch (Axis.Vapix.VapixException vapixException)
            {
                // Only VapixException is handled; exceptions of other types propagate, with no
                // revert and no error report.
                Log.Warn($"Failed to set image settings. {vapixException}.");

                if (revertOnError)
                {
                    revertImageSettingsAction.Invoke();
                    RemoveFirstImageSettings(imageSettings);
                }

                // Reported on every VapixException, whether or not a revert happened.
                imageSettingsErrorHandler.NotifyError();
            }
        }

        private void RemoveFirstImageSettings(NameValueCollection imageSettings)
        {
            lock (collectionLock)
            {
                foreach (string key in imageSettings)
                {
                    firstImageSettings.Remove(key);
                }
            }
        }

        /// <summary>
        /// Returns true when at least one key was newly recorded. Example: with brightness already
        /// recorded, a batch of brightness and contrast records contrast and returns true, while a
        /// batch of only brightness returns false.
        /// </summary>
        private bool ShouldRevertOnError(IEnumerable imageSettings)
        {
            var result = false;
            foreach (string key in imageSettings)
            {
                lock (collectionLock)
                {
                    if (!firstImageSettings.Contains(key))
                    {
                        firstImageSettings.Add(key);
                        result = true;
                    }
                }
            }

            return result;
        }
    }
}
