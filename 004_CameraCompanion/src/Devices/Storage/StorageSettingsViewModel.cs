using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Threading;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.Status;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Properties;

namespace CameraCompanion.Devices.Storage
{
    /// <summary>
    /// Storage settings of one camera in the configuration screen: its storage command, the network
    /// share path, the cleanup text, and whether the share is on a NAS the program sets up itself.
    /// </summary>
    internal class StorageSettingsViewModel : ViewModelBase, IStorageSettingsViewModel
    {
        private readonly CameraId cameraId;
        private readonly ISelectedStorageService selectedStorageService;
        private readonly IStorageConfigurationService storageConfigurationService;
        private readonly ICameraService cameraService;
        private readonly AsyncLock asyncLock = new AsyncLock();
        private readonly IDisposable configurationStatusSubscription;

        public StorageSettingsViewModel(
            CameraId cameraId,
            Func<CameraId, IOpenStorageDialogCommand> commandProvider,
            IConfigurationStatusService configurationStatusService,
            ISelectedStorageService selectedStorageService,
            IStorageConfigurationService storageConfigurationService,
            ICameraService cameraService)
        {
            this.cameraId = cameraId;
            this.selectedStorageService = selectedStorageService;
            this.storageConfigurationService = storageConfigurationService;
            this.cameraService = cameraService;

            OpenStorageDialogCommand = commandProvider(cameraId);
            configurationStatusSubscription = configurationStatusService
                .ConfigurationStatusChanged(cameraId)
                .Subscribe(n => HandleConfigurationStatusChangedAsync(n).FailOnFaulted());
        }

        public IOpenStorageDialogCommand OpenStorageDialogCommand { get; }

        public string NetworkSharePath
        {
            get => Get<string>();
            private set => Set(value);
        }

        public bool IsNetworkStorageAutoConfigurable
        {
            get => Get<bool>();
            private set => Set(value);
        }

        /// <summary>
        /// Cleanup age of the selected storage; 7000 days reads as the maximum.
        /// </summary>
        public string StorageText
        {
            get => Get<string>();
            private set => Set(value);
        }

        public CameraConfigurationStatusNotification ConfigurationStatusNotification
        {
            get => Get<CameraConfigurationStatusNotification>();
            private set => Set(value);
        }

        public void Dispose()
        {
            configurationStatusSubscription.Dispose();
            OpenStorageDialogCommand?.Dispose();
        }

        private async Task HandleConfigurationStatusChangedAsync(CameraConfigurationStatusNotification notification)
        {
            ConfigurationStatusNotification = notification;

            // As in the storage details: storage is read again when the configuration is done, or on
            // a storage error so the settings show what failed.
            if (notification.Status != ConfigurationStatus.Ok && !(notification.Error is Cameras.ErrorStatus.StorageError))
            {
                return;
            }

            using (await asyncLock.LockAsync())
            {
                IStorage storage = await selectedStorageService.GetSelectedStorageAsync(cameraId);

                StorageText = GetStorageText(storage);
                NetworkSharePath = storage is NetworkDeviceStorage networkStorage && !networkStorage.IsCompanionRecorder
                    ? networkStorage.Path
                    : null;
                IsNetworkStorageAutoConfigurable = NetworkSharePath != null && await IsAutoConfigurableAsync(storage);
            }
        }

        private async Task<bool> IsAutoConfigurableAsync(IStorage storage)
        {
            Camera camera = cameraService.TryGetCamera(cameraId);
            if (camera == null)
            {
                return false;
            }

            var configurations = await storageConfigurationService.RetrieveStorageConfigurationsAsync(camera, CancellationToken.None);
            return configurations.Any(c => c.IsNetworkShare && c.DiskId == storage.VapixDiskId && c.IsAutoConfigurable);
        }

        private static string GetStorageText(IStorage storage)
        {
            if (storage == null)
            {
                return null;
            }

            string maxDays = storage.CleanupMaxAge == 7000
                ? Resources.StorageSettingsViewModel_Maximum
                : storage.CleanupMaxAge.ToString(CultureInfo.InvariantCulture);

            return string.Format(CultureInfo.CurrentCulture, Resources.StorageSettingsViewModel_KeepForDays, maxDays);
        }
    }
}
