/*
 * Abstract base for a details-pane panel showing a camera's recording settings. Each camera
 * selection change drops the previous configuration-status subscription, clears the cached storage
 * and recording info, and subscribes to the new camera's status stream. When a notification
 * reports Ok, the selected storage and the recording info list are fetched under an async lock,
 * and a subclass picks one entry through TryGetRecordConfiguration. Every update ends with
 * NotifyAllPropertiesChanged, and the computed properties read the cached fields, tolerating null.
 */
namespace CameraCompanion.Recordings.Private.DetailsPane
{
    using System;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using Axis.Core.Threading;
    using CameraCompanion.Cameras;
    using CameraCompanion.Cameras.Status;
    using CameraCompanion.Configuration;
    using CameraCompanion.Configuration.ConfigurationTasks;
    using CameraCompanion.Devices.Storage;
    using CameraCompanion.Media.StreamProfiles;
    using CameraCompanion.Recordings.Info;
    using CameraCompanion.Recordings.Schedules;
    using Axis.Core.Contracts;
    using Axis.UI.Mvvm;

    internal abstract class RecordingSettingsControlViewModel : ViewModelBase
    {
        /// <summary>
        /// Serializes the fetch sequence so two Ok notifications cannot interleave their awaits and
        /// leave storage and recording info from different runs.
        /// </summary>
        private readonly AsyncLock asyncLock = new AsyncLock();
        private readonly Func<Camera, ICommand> openProfileDialogCommandProvider;
        private readonly ICameraService cameraService;
        private readonly IProfileDescriptionBuilder profileDescriptionBuilder;
        private readonly IConfigurationStatusService configurationStatusService;
        private readonly IRecordingInfoService recordingInfoService;
        private readonly ISelectedStorageService selectedStorageService;

        private ConfigurationStatus configurationStatus;
        private IRecordingInfo cameraRecordingInfo;
        private IStorage selectedStorage;
        private IDisposable configurationStatusSubscription;

        public abstract string Title { get; }

        /// <summary>
        /// False only while the status is Loading; every other status enables the panel.
        /// </summary>
        public bool IsEnabled => this.configurationStatus != ConfigurationStatus.Loading;
        public Visibility Visibility
        {
            get
            {
                // Visible only when all of these hold: a storage exists, its status is network
                // share, SD card or stream storage, it reports IsOk, and the configuration is Ok.
                // A null storage fails every check and collapses the panel.
                return (this.selectedStorage?.StorageStatus == StorageStatus.NetworkShare ||
                        this.selectedStorage?.StorageStatus == StorageStatus.SDCard ||
                        this.selectedStorage?.StorageStatus == StorageStatus.StreamStorage) &&
                       this.selectedStorage?.IsOk == true && this.configurationStatus == ConfigurationStatus.Ok
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
        }

        public ICommand OpenProfileDialogCommand { get; private set; }

        /// <summary>
        /// False when no recording info is cached; otherwise true if at least one action rule is
        /// enabled.
        /// </summary>
        public bool IsRecordingEnabled => this.cameraRecordingInfo?.ActionRules.Any(ar => ar.IsEnabled) == true;

        public string ProfileDescription => this.profileDescriptionBuilder.GetProfileDescription(this.cameraRecordingInfo?.StreamProfile);

        public string CurrentSchedules => ScheduleStringBuilder.GetActiveSchedules(this.cameraRecordingInfo);

        protected RecordingSettingsControlViewModel(
            Func<Camera, ICommand> openProfileDialogCommandProvider,
            ICameraSelectionService cameraSelectionService,
            ICameraService cameraService,
            IProfileDescriptionBuilder profileDescriptionBuilder,
            IConfigurationStatusService configurationStatusService,
            IRecordingInfoService recordingInfoService,
            ISelectedStorageService selectedStorageService)
        {
            this.cameraService = cameraService;
            this.configurationStatusService = configurationStatusService;
            this.recordingInfoService = recordingInfoService;
            this.selectedStorageService = selectedStorageService;

            Parameter.RequiresNotNull(openProfileDialogCommandProvider);

            this.openProfileDialogCommandProvider = openProfileDialogCommandProvider;
            this.profileDescriptionBuilder = profileDescriptionBuilder;

            // Every selection change reruns RegisterConfigurationObserver, including a change to
            // an id with no known camera.
            cameraSelectionService.SelectedCameraChanged.Subscribe(this.RegisterConfigurationObserver);
        }

        private void RegisterConfigurationObserver(CameraId newCameraId)
        {
            // Disposing the old subscription first stops further notifications for the previous
            // camera from refilling the fields cleared below.
            this.configurationStatusSubscription?.Dispose();

            this.OpenProfileDialogCommand = null;
            this.selectedStorage = null;
            this.cameraRecordingInfo = null;

            var camera = this.cameraService.TryGetCamera(newCameraId);
            // When no camera is found for the id, the command stays null, no status subscription
            // is made, and the panel's cached data stays empty.
            if (camera != null)
            {
                this.OpenProfileDialogCommand = this.openProfileDialogCommandProvider(camera);

                this.configurationStatusSubscription = this.configurationStatusService
                    .ConfigurationStatusChanged(camera.Id)
                    .Subscribe(n => this.HandleConfigurationStatusChangedAsync(n).FailOnFaulted());
            }

            this.NotifyAllPropertiesChanged();
        }

        private async Task HandleConfigurationStatusChangedAsync(CameraConfigurationStatusNotification notification)
        {
            this.configurationStatus = notification.Status;
            // A status other than Ok only records the status. Storage and recording info from an
            // earlier fetch remain until the next Ok or camera change.
            if (notification.Status == ConfigurationStatus.Ok)
            {
                var cameraId = notification.CameraId;
                using (await this.asyncLock.LockAsync(CancellationToken.None))
                {
                    this.selectedStorage = await this.selectedStorageService.GetSelectedStorageAsync(cameraId);
                    var recordingInfoList = await this.recordingInfoService.GetRecordingInfoListAsync(cameraId);
                    this.cameraRecordingInfo = this.TryGetRecordConfiguration(recordingInfoList);
                }
            }

            this.NotifyAllPropertiesChanged();
        }

        /// <summary>
        /// Each subclass implements this to choose which entry of the camera's recording info list
        /// the panel shows.
        /// </summary>
        protected abstract ValidRecordingInfo TryGetRecordConfiguration(
            System.Collections.Generic.IReadOnlyList<IRecordingInfo> recordingInfoList);
    }
}
