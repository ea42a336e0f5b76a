/*
 * Provides the continuous-recording version of the shared recording settings view model. The
 * constructor passes the dialog command factory and the services to
 * RecordingSettingsControlViewModel unchanged. The two overrides give the title and choose which
 * of a camera's recording configurations the base class works with.
 */
using Axis.Core.DependencyInjection;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.Status;
using CameraCompanion.Configuration;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Properties;
using CameraCompanion.Recordings.Info;
using CameraCompanion.Recordings.Private.DetailsPane;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CameraCompanion.Recordings.Continuous.DetailsPane.Private
{
    /// <summary>
    /// Registered as a single instance, so one view model follows the camera selection rather than
    /// each camera getting its own. Its command opens the continuous recording settings.
    /// </summary>
    [SingleInstance]
    internal class ContinuousSettingsControlViewModel : RecordingSettingsControlViewModel, IContinuousSettingsControlViewModel
    {
        public ContinuousSettingsControlViewModel(Func<Camera, CameraCompanion.Configuration.Private.Cameras.Private.Recordings.OpenContinuousProfileDialogCommand> openContinuousSettingsDialogCommandProvider, 
            ICameraSelectionService cameraSelectionService, 
            ICameraService cameraService, 
            IProfileDescriptionBuilder profileDescriptionBuilder, 
            IConfigurationStatusService configurationStatusService, 
            IRecordingInfoService recordingInfoService, ISelectedStorageService selectedStorageService)
            : base(openContinuousSettingsDialogCommandProvider, cameraSelectionService, cameraService,
                profileDescriptionBuilder, configurationStatusService, recordingInfoService, selectedStorageService)
        {
        }

        public override string Title => Resources.ContinuousSettingsControlViewModel_Title;

        protected override ValidRecordingInfo TryGetRecordConfiguration(IReadOnlyList<IRecordingInfo> cameraRecordingInfo)
        {
            // Invalid entries are skipped by OfType, and the first valid entry of type Continuous
            // wins. If the list is empty or has no such entry, FirstOrDefault returns null, so
            // callers of this override must handle a missing configuration.
            return cameraRecordingInfo.OfType<ValidRecordingInfo>().FirstOrDefault(c => c.RecordingInfoType == RecordingInfoType.Continuous);
        }
    }
}
