/*
 * Supplies the motion-recording variant of the shared recording settings panel by handing every
 * dependency to the base class unchanged and overriding only the title and the choice of recording
 * info.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Axis.Core.DependencyInjection;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.Status;
using CameraCompanion.Configuration;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Recordings.Info;
using CameraCompanion.Recordings.Private.DetailsPane;
using Resources = CameraCompanion.Properties.Resources;

namespace CameraCompanion.Recordings.MotionDetection.DetailsPane.Private
{
    /// <summary>
    /// Details-pane panel for motion-triggered recording; all behaviour comes from the base view
    /// model except the title and which recording info counts. Its command opens the motion
    /// recording settings.
    /// </summary>
    [SingleInstance]
    internal class MotionSettingsControlViewModel : RecordingSettingsControlViewModel, IMotionSettingsControlViewModel
    {
        /// <summary>
        /// The factory turns a Camera into the motion profile dialog command, and it is forwarded
        /// to the base with the other services as they are.
        /// </summary>
        public MotionSettingsControlViewModel(
            Func<Camera, CameraCompanion.Configuration.Private.Cameras.Private.Recordings.OpenMotionProfileDialogCommand> openMotionSettingsDialogCommandProvider,
            ICameraSelectionService cameraSelectionService,
            ICameraService cameraService,
            IProfileDescriptionBuilder profileDescriptionBuilder,
            IConfigurationStatusService configurationStatusService,
            IRecordingInfoService recordingInfoService,
            ISelectedStorageService selectedStorageService)
            : base(
                openMotionSettingsDialogCommandProvider,
                cameraSelectionService,
                cameraService,
                profileDescriptionBuilder,
                configurationStatusService,
                recordingInfoService,
                selectedStorageService)
        {
        }

        public override string Title => Resources.MotionSettingsControlViewModel_Title;

        protected override ValidRecordingInfo TryGetRecordConfiguration(IReadOnlyList<IRecordingInfo> cameraRecordingInfo)
        {
            // OfType drops entries that are not ValidRecordingInfo before the filter runs, so
            // those never match. If there is no motion entry, or the list is empty, FirstOrDefault
            // yields null. If there are several, the first in list order wins.
            return cameraRecordingInfo.OfType<ValidRecordingInfo>().FirstOrDefault(info => info.RecordingInfoType == RecordingInfoType.Motion);
        }
    }
}
