/*
 * Shows storage details for the selected camera. A camera selection change clears all state,
 * creates a new dialog command and subscribes to that camera's configuration status notifications.
 * Each notification is stored. When the configuration is Ok or the error is a storage error, the
 * handler fetches the selected storage, the oldest recording and the network share path under an
 * async lock. Every change ends with NotifyAllPropertiesChanged. That call is needed because
 * NetworkSharePath and CleanupMaxDaysText are plain properties and raise no change events
 * themselves.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Axis.Core.DependencyInjection;
using Axis.Core.Threading;
using Axis.UI.Extensions;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.Status;
using CameraCompanion.Configuration;
using CameraCompanion.Configuration.Caching.Nvr;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Properties;
using CameraCompanion.Recordings.Cache;

namespace CameraCompanion.Devices.Storage;

[SingleInstance]
internal class StorageDetailsViewModel : ViewModelBase, IStorageDetailsViewModel
{
    private readonly Func<CameraId, IOpenStorageDialogCommand> commandProvider;
    private readonly ISelectedStorageService selectedStorageService;
    private readonly IDeviceRecordingStatusCache oldestRecordingCache;
    private readonly INvrRecordingStatusCache nvrRecordingStatusCache;
    private readonly IConfigurationStatusService configurationStatusService;
    /// <summary>
    /// Serializes overlapping notification handlers so that storage, oldest recording and path come
    /// from one fetch sequence.
    /// </summary>
    private readonly AsyncLock asyncLock = new();

    private IDisposable configurationsStatusSubscription;

    public StorageDetailsViewModel(
        Func<CameraId, IOpenStorageDialogCommand> commandProvider,
        ICameraSelectionService cameraSelectionService,
        IConfigurationStatusService configurationStatusService,
        ISelectedStorageService selectedStorageService,
        IDeviceRecordingStatusCache oldestRecordingCache,
        INvrRecordingStatusCache nvrRecordingStatusCache
    )
    {
        this.commandProvider = commandProvider;
        this.selectedStorageService = selectedStorageService;
        this.oldestRecordingCache = oldestRecordingCache;
        this.nvrRecordingStatusCache = nvrRecordingStatusCache;
        this.configurationStatusService = configurationStatusService;

        // The selection subscription is never disposed; it lasts as long as this single instance.
        cameraSelectionService.SelectedCameraChanged.Subscribe(HandleCameraSelectionChanged);
    }

    public IOpenStorageDialogCommand OpenStorageDialogCommand { get; private set; }

    public string NetworkSharePath { get; private set; }

    public string CleanupMaxDaysText
    {
        get
        {
            // A CleanupMaxAge of exactly 7000 shows the Maximum text instead of a number. With no
            // storage selected the value is null, so the format gets an empty day count.
            string maxDays =
                SelectedStorage?.CleanupMaxAge == 7000
                    ? Resources.StorageSettingsViewModel_Maximum
                    : SelectedStorage?.CleanupMaxAge.ToString(CultureInfo.InvariantCulture);

            return string.Format(CultureInfo.CurrentCulture, Resources.StorageSettingsViewModel_KeepForDays, maxDays);
        }
    }

    public DateTime? OldestRecording
    {
        get => Get<DateTime?>();
        private set => Set(value);
    }

    public IStorage SelectedStorage
    {
        get => Get<IStorage>();
        private set => Set(value);
    }

    public CameraConfigurationStatusNotification ConfigurationStatusNotification
    {
        get => Get<CameraConfigurationStatusNotification>();
        private set => Set(value);
    }

    private void HandleCameraSelectionChanged(CameraId cameraId)
    {
        // The previous camera's subscription and command are disposed first, so notifications for
        // the old camera stop before state is reset.
        DisposeConfigurationStatusSubscription();

        OpenStorageDialogCommand?.Dispose();
        OpenStorageDialogCommand = null;

        SelectedStorage = null;
        NetworkSharePath = null;

        OldestRecording = null;
        ConfigurationStatusNotification = null;

        // For CameraId.None the view stays empty, with no command and no subscription.
        if (cameraId != CameraId.None)
        {
            OpenStorageDialogCommand = commandProvider(cameraId);

            CreateConfigurationStatusSubscription(cameraId);
        }

        NotifyAllPropertiesChanged();
    }

    private void CreateConfigurationStatusSubscription(CameraId newCameraId)
    {
        configurationsStatusSubscription = configurationStatusService
            .ConfigurationStatusChanged(newCameraId)
            .Subscribe(n => HandleConfigurationStatusChangedAsync(n).FailOnFaulted());
    }

    private void DisposeConfigurationStatusSubscription()
    {
        configurationsStatusSubscription?.Dispose();
    }

    private async Task HandleConfigurationStatusChangedAsync(CameraConfigurationStatusNotification notification)
    {
        // Stored before the status check, so the view shows error notifications even when no
        // storage is loaded.
        ConfigurationStatusNotification = notification;

        if (notification.Status == ConfigurationStatus.Ok || notification.Error is Cameras.ErrorStatus.StorageError)
        {
            using (await asyncLock.LockAsync())
            {
                CameraId cameraId = notification.CameraId;

                // The oldest recording lookup depends on the storage just fetched, so these awaits
                // must stay in this order.
                SelectedStorage = await selectedStorageService.GetSelectedStorageAsync(cameraId);

                OldestRecording = await GetOldestRecordingAsync(cameraId, SelectedStorage);

                NetworkSharePath = GetNetworkSharePath(SelectedStorage);
            }
        }

        NotifyAllPropertiesChanged();
    }

    /// <summary>
    /// Stream storage is looked up in the NVR cache by NVR serial and camera, and the result is
    /// null if nothing is cached. Other storage uses the device cache by VapixDiskId. A null
    /// storage or empty disk id gives null without a lookup.
    /// </summary>
    private async Task<DateTime?> GetOldestRecordingAsync(CameraId cameraId, IStorage storage)
    {
        if (storage is StreamStorage streamStorage)
        {
            CameraRecordingStatus status = await nvrRecordingStatusCache.TryGetAsync(
                streamStorage.NvrSerial,
                cameraId
            );

            return status?.OldestRecording;
        }
        else
        {
            return string.IsNullOrEmpty(storage?.VapixDiskId)
                ? null
                : await oldestRecordingCache.GetOldestRecordingAsync(cameraId, storage.VapixDiskId);
        }
    }

    /// <summary>
    /// A path is returned only for network storage that is not the companion recorder; every other
    /// case gives null.
    /// </summary>
    private static string GetNetworkSharePath(IStorage selectedStorage)
    {
        return selectedStorage is NetworkDeviceStorage networkStorage && !networkStorage.IsCompanionRecorder
            ? networkStorage.Path
            : null;
    }
}
