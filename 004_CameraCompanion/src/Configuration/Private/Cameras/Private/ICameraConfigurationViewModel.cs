/*
 * Bundles, for one camera, the child view models for snapshot, name, status and storage settings,
 * the dialog and SD card commands, and device-kind flags.
 */
using CameraCompanion.Cameras.CameraSnapshot;
using CameraCompanion.Configuration.Private.Cameras.Private.DoorStation;
using CameraCompanion.Configuration.Private.Cameras.Private.GeneralSettings;
using CameraCompanion.Configuration.Private.Cameras.Private.Status;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Devices.Storage.SDCard;
using CameraCompanion.Recordings.Profiles.Settings;
using Axis.UI.Mvvm;

namespace CameraCompanion.Configuration.Private.Cameras.Private
{
    internal interface ICameraConfigurationViewModel : IViewModelBase
    {
        CameraCompanion.Cameras.Camera Camera { get; }

        ICameraSnapshotViewModel CameraSnapshotViewModel { get; }

        ICameraNameViewModel CameraNameViewModel { get; }

        IStatusViewModel StatusViewModel { get; }

        IStorageSettingsViewModel StorageSettingsViewModel { get; }

        IOpenVideoSettingsDialogCommand OpenVideoSettingsDialogCommand { get; }

        IFormatSDCardCommand FormatSDCardCommand { get; }

        IOpenDoorStationSettingsDialogCommand OpenDoorStationSettingsDialogCommand { get; }

        bool IsMultipleViewDevice { get; }

        bool IsMultiplePortDevice { get; }

        bool HasExternalRecordedVideoProvider { get; }

        bool IsSultanDevice { get; }

        /// <summary>
        /// Being a method, it cannot be data-bound like the flags above, so callers query it on
        /// demand.
        /// </summary>
        bool HasActiveRecordings();

        /// <summary>
        /// Takes a new Camera for this view model; Camera has no setter, so this is the one member
        /// on the interface that can change it.
        /// </summary>
        void UpdateCamera(CameraCompanion.Cameras.Camera camera);
    }
}
