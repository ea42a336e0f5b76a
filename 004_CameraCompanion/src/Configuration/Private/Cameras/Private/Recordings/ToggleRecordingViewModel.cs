/*
 * Backs a toggle that turns one kind of recording on or off for one camera and keeps it in step
 * with the camera's configuration status. The constructor subscribes to status changes and
 * registers the instance to be disposed when the camera is removed. Each Ok status re-reads the
 * recording info and the selected storage to refresh IsActive and HasWorkingStorage. The toggle
 * command flips IsActive at once, announces it through the mediator, and undoes both if the
 * recording service reports failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.CollectionChanges;
using CameraCompanion.Cameras.Status;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Recordings.Info;
using Common.Mediating;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Recordings
{
    internal class ToggleRecordingViewModel : ViewModelBase, IToggleRecordingViewModel, IDisposable
    {
        private readonly CameraId cameraId;
        private readonly RecordingInfoType recordingInfoType;
        private readonly IEnableDisableRecordingService enableDisableRecordingService;
        private readonly ISelectedStorageService selectedStorageService;
        private readonly IRecordingInfoService recordingInfoService;
        private readonly IMediator mediator;
        /// <summary>
        /// Kept so Dispose can end the status subscription; until then every status change for the
        /// camera keeps reaching this view model.
        /// </summary>
        private readonly IDisposable statusSubscription;

        public ToggleRecordingViewModel(
            ToggleRecordingViewModelParameters parameters,
            IConfigurationStatusService configurationStatusService,
            IEnableDisableRecordingService enableDisableRecordingService,
            ISelectedStorageService selectedStorageService,
            IRecordingInfoService recordingInfoService,
            IMediator mediator,
            IDisposer disposer)
        {
            Parameter.RequiresNotNull(parameters, nameof(parameters));

            this.enableDisableRecordingService = enableDisableRecordingService;
            this.selectedStorageService = selectedStorageService;
            this.recordingInfoService = recordingInfoService;
            this.mediator = mediator;

            cameraId = parameters.CameraId;
            recordingInfoType = parameters.RecordingInfoType;
            ToggleRecordingCommand = new AsyncCommand(ToggleRecordingAsync);
            statusSubscription =
                configurationStatusService.ConfigurationStatusChanged(cameraId).Subscribe(statusChanged => HandleStatusChangedAsync(statusChanged).FailOnFaulted());

            // Ties disposal, and so the end of the subscription, to the camera being removed.
            disposer.DisposeWhenCameraIsRemoved(this, cameraId);
        }

        public IAsyncCommand ToggleRecordingCommand { get; }

        public bool IsActive
        {
            get => Get<bool>();
            private set => Set(value);
        }

        public bool HasWorkingStorage
        {
            get => Get<bool>();
            private set => Set(value);
        }

        public CameraConfigurationStatusNotification ConfigurationStatusNotification
        {
            get => Get<CameraConfigurationStatusNotification>();
            private set => Set(value);
        }

        public void Dispose()
        {
            statusSubscription?.Dispose();
        }

        /// <summary>
        /// The recording info is fetched fresh on each toggle, so a matching valid entry must exist
        /// at that moment; without one only a warning is logged and IsActive stays as it was.
        /// </summary>
        private async Task ToggleRecordingAsync()
        {
            var recordingInfoList = await recordingInfoService.GetRecordingInfoListAsync(cameraId);
            var validRecordingInfo = TryGetValidRecordingInfo(recordingInfoList);

            if (validRecordingInfo is null)
            {
                Log.Warn($"No valid recording info found for {cameraId}. Unable to change setting.");
                return;
            }

            // Optimistic update: the new value is set and published before the device call, so
            // listeners see it at once.
            IsActive = !IsActive;
            mediator.NotifyNewData(new CameraRecordSettingChanged(cameraId, recordingInfoType, IsActive));

            var successfulSet = await enableDisableRecordingService.SetRecordingStateAsync(validRecordingInfo, IsActive);
            if (!successfulSet)
            {
                // On failure the value is flipped back and published again, so listeners get two
                // notifications for one failed toggle.
                IsActive = !IsActive;
                mediator.NotifyNewData(new CameraRecordSettingChanged(cameraId, recordingInfoType, IsActive));
            }
        }

        private async Task HandleStatusChangedAsync(CameraConfigurationStatusNotification statusChanged)
        {
            // The notification is stored and all properties raise change even when the status is
            // not Ok, so the view also reflects error states.
            ConfigurationStatusNotification = statusChanged;
            NotifyAllPropertiesChanged();
            if (ConfigurationStatusNotification.Status == ConfigurationStatus.Ok)
            {
                var recordingInfoList = await recordingInfoService.GetRecordingInfoListAsync(cameraId);
                var validRecordingInfo = TryGetValidRecordingInfo(recordingInfoList);

                // Active means a matching valid entry exists and at least one of its action rules
                // is enabled; no match gives false.
                IsActive = validRecordingInfo != null && validRecordingInfo.ActionRules.Any(ar => ar.IsEnabled);
                mediator.NotifyNewData(new CameraRecordSettingChanged(cameraId, recordingInfoType, IsActive, false));
                var storage = await selectedStorageService.GetSelectedStorageAsync(cameraId);
                // A missing storage counts as not working.
                HasWorkingStorage = storage != null && storage.IsOk;
            }
        }

        private ValidRecordingInfo TryGetValidRecordingInfo(IReadOnlyList<IRecordingInfo> recordingInfoList)
        {
            // SingleOrDefault returns null when no valid entry has this view model's recording
            // info type and throws if more than one does.
            return recordingInfoList.OfType<ValidRecordingInfo>().SingleOrDefault(ri => ri.RecordingInfoType == recordingInfoType);
        }
    }
}
