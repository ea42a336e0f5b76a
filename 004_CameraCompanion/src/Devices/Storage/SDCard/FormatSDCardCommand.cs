/*
 * Decides whether formatting one camera's selected SD card is allowed, and runs the format after
 * the user confirms. The selected storage is cached in a field, and that cache drives CanExecute.
 * The cache is re-fetched each time this camera's configuration status becomes configurable or
 * loading. On execution the user is asked to confirm, and the cameras sharing the selected disk
 * are looked up under a progress dialog. Then one format task is wrapped as an operation in each
 * affected camera's configuration, and a refresh operation is queued for each of them.
 */
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.CollectionChanges;
using CameraCompanion.Cameras.Status;
using CameraCompanion.Common.Service.Dialog;
using CameraCompanion.Common.UI.Progress;
using CameraCompanion.Configuration;
using CameraCompanion.Configuration.Operations;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Devices.Refresh;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;
using CameraCompanion.Properties;
using Common.Commands;
using Common.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.SDCard
{
    internal class FormatSDCardCommand : AsyncCommandBase, IFormatSDCardCommand, IDisposable
    {
        private readonly IConfigurationService configurationService;
        private readonly ICameraService cameraService;
        private readonly IConfigurationStatusService configurationStatusService;
        private readonly ISDCardFormatter sdCardFormatter;
        private readonly IDoYouWantToContinueWarner doYouWantToContinueWarner;
        private readonly ISelectedStorageService selectedStorageService;
        private readonly IProgressService progressService;
        private readonly ICommandManagerService commandManagerService;
        private readonly IConfigurationErrorHandler configurationErrorHandler;
        private readonly IRefreshCameraOperation refreshCameraOperation;
        private readonly CameraId cameraId;
        private readonly IDisposable statusSubscription;
        /// <summary>
        /// Null until the first status notification has fetched a storage. It is written by
        /// RetrieveSelectedStorageAsync, and CanExecute, IsLocalStorageSelected and
        /// GetCamerasUsingSelectedStorageAsync read it.
        /// </summary>
        private IStorage selectedStorage;

        public FormatSDCardCommand(
            CameraId cameraId,
            ICameraService cameraService,
            IConfigurationStatusService configurationStatusService,
            IConfigurationService configurationService,
            ISDCardFormatter sdCardFormatter,
            IDoYouWantToContinueWarner doYouWantToContinueWarner,
            ISelectedStorageService selectedStorageService,
            IProgressService progressService,
            ICommandManagerService commandManagerService,
            IConfigurationErrorHandler configurationErrorHandler,
            IRefreshCameraOperation refreshCameraOperation,
            IDisposer disposer) : base()
        {
            TrackName = "Format SD card command";

            this.cameraId = cameraId;
            this.cameraService = cameraService;
            this.configurationStatusService = configurationStatusService;
            this.configurationService = configurationService;
            this.sdCardFormatter = sdCardFormatter;
            this.doYouWantToContinueWarner = doYouWantToContinueWarner;
            this.selectedStorageService = selectedStorageService;
            this.progressService = progressService;
            this.commandManagerService = commandManagerService;
            this.configurationErrorHandler = configurationErrorHandler;
            this.refreshCameraOperation = refreshCameraOperation;
            // Statuses that are neither configurable nor loading are filtered out, so the cached
            // storage stays as last fetched. Each fetch is fire-and-forget, and its faults go to
            // FailOnFaulted.
            statusSubscription = configurationStatusService.ConfigurationStatusChanged(cameraId)
                .Where(notification => notification.IsConfigurable || notification.Status == ConfigurationStatus.Loading)
                .Subscribe(notification => RetrieveSelectedStorageAsync().FailOnFaulted());

            // Registers this command with the disposer under this camera id.
            disposer.DisposeWhenCameraIsRemoved(this, cameraId);
        }

        public override string TrackName { get; }

        public bool IsLocalStorageSelected
        {
            get { return this.selectedStorage is LocalDeviceStorage; }
        }

        public override bool CanExecute(object parameter = null)
        {
            // Both conditions must hold: a formattable local storage must be cached, and the
            // device must currently be configurable.
            return this.CanSelectedStorageBeFormatted()
                && this.configurationStatusService.IsDeviceConfigurable(cameraId);
        }

        public override async Task ExecuteAsync(object parameter = null)
        {
            if (this.ConfirmFormatSDCard())
            {
                // The result checker treats a null or empty camera list as a failed lookup for the
                // progress dialog.
                var cameras = (await progressService.ShowProgressDialogAsync(
                    this.GetCamerasUsingSelectedStorageAsync(),
                    title: Resources.StorageSettings_ProgressTitle,
                    description: Resources.StorageSettings_Progress,
                    errorMessage: Resources.StorageSettings_CouldNotGetCameraConfiguration,
                    isResultSuccess: GetCamerasUsingSelectedStorageResultChecker)).ToReadOnlyList();

                // With no affected cameras nothing is formatted, even after the user confirmed.
                if (cameras != null && cameras.Any())
                {
                    // WhenAll enumerates the lazy iterator, and that enumeration is what starts
                    // the format and the configuration calls.
                    await Task.WhenAll(this.RunOperationOnAffectedCameras(cameras, CancellationToken.None));
                }
            }
        }

        public void Dispose()
        {
            statusSubscription.Dispose();
        }

        private bool GetCamerasUsingSelectedStorageResultChecker(IEnumerable<Camera> cameras)
        {
            return cameras != null && cameras.Any();
        }

        private bool CanSelectedStorageBeFormatted()
        {
            // Copying the field to a local keeps the null check and the later reads on one
            // instance, even if a status notification replaces the field meanwhile.
            var storage = this.selectedStorage;

            // Only a connected, unlocked LocalDeviceStorage qualifies. A null storage yields
            // false.
            return storage != null
                 && this.IsLocalStorageSelected
                 && storage.IsConnected
                 && storage.IsStorageLocked == false;
        }

        /// <summary>
        /// Returns an empty sequence when no storage is cached or the camera is unknown. It returns
        /// null when the storage service returns null.
        /// </summary>
        private async Task<IEnumerable<Camera>> GetCamerasUsingSelectedStorageAsync()
        {
            if (this.selectedStorage == null)
            {
                return Enumerable.Empty<Camera>();
            }
            Camera camera;
            if (cameraService.TryGetCamera(this.cameraId, out camera))
            {
                var disks = await this.selectedStorageService.GetSelectedStoragesAsync(camera.SerialNumber);

                // Matching is by VapixDiskId, so every camera recorded against the same physical
                // disk is returned.
                return disks?.FirstOrDefault(disk => disk.Key.VapixDiskId == this.selectedStorage.VapixDiskId).Value;
            }
            return Enumerable.Empty<Camera>();

        }

        /// <summary>
        /// This is a lazy iterator, so nothing runs until it is enumerated. The format task is
        /// started once, on the first MoveNext, and every CameraOperation returns that same task.
        /// The card is therefore formatted once, while each affected camera goes through
        /// configuration.
        /// </summary>
        private IEnumerable<Task<bool>> RunOperationOnAffectedCameras(IEnumerable<Camera> cameras, CancellationToken ct)
        {
            var formatTask = this.sdCardFormatter.FormatSDCardAsync(this.cameraId, ct);

            // Only the first camera gets an error handler, and it shows a single error dialog
            // listing all affected cameras. The rest use DoNothing, so a failure is not reported
            // once per camera.
            yield return configurationService.ConfigureCameraAsync(
                cameras.First(),
                _ =>
                {
                    this.configurationErrorHandler.ShowErrorDialog(cameras);
                },
                new CameraOperation(_ => formatTask)
                );

            foreach (var camera in cameras.Skip(1))
            {
                yield return configurationService.ConfigureCameraAsync(
                    camera,
                    Actions.DoNothing,
                    new CameraOperation(_ => formatTask)
                );
            }

            // This loop runs during the final MoveNext, after the last yield. The refresh
            // operations are started but are not part of the tasks the caller awaits.
            foreach (var camera in cameras)
            {
                configurationService.ConfigureCameraAsync(camera, Actions.DoNothing, this.refreshCameraOperation).FailOnFaulted();
            }
        }

        private bool ConfirmFormatSDCard()
        {
            // A false result means the user declined, and ExecuteAsync then does nothing.
            return this.doYouWantToContinueWarner.Warn(Resources.FormatSDCardTitle,
                                                       Resources.FormatSDCardWarning);
        }

        private async Task RetrieveSelectedStorageAsync()
        {
            try
            {
                // The storage is looked up afresh for this camera, replacing whatever was cached.
                this.selectedStorage = await this.selectedStorageService.GetSelectedStorageAsync(this.cameraId);
                // Runs after the field is assigned, so the requery that follows sees the new
                // storage in CanExecute.
                this.commandManagerService.InvalidateRequerySuggested();
            }
            catch (NvrException exception)
            {
                // On NvrException the previous storage stays cached. Other exceptions propagate to
                // the caller's FailOnFaulted.
                Log.Warn($"Could not get the selected storage: {exception}");
            }
        }
    }
}
