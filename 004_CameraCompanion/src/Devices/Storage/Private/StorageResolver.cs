/*
 * Chooses the storage that a wizard camera records to by default. GetDefaultDiskId collects every
 * known camera that shares the wizard camera's serial number. For each one it asks the scheduled
 * recording service to turn the device's action rules into recording configurations for that
 * camera's video source index. GetDefaultStorageId then returns the storage id of the first
 * enabled configuration, or of the first configuration if none is enabled. If no camera or
 * configuration is found, the result is null.
 */
using CameraCompanion.Cameras;
using CameraCompanion.Recordings.Schedules;
using CameraCompanion.SetupWizard;
using Axis.Core.Logging;
using System.Collections.Generic;
using System.Linq;
using Axis.Vapix.ActionRules;

namespace CameraCompanion.Devices.Storage.Private
{
    internal class StorageResolver : IStorageResolver
    {
        private readonly ICameraService cameraService;
        private readonly IScheduledRecordingService scheduledRecordingService;

        public StorageResolver(ICameraService cameraService, IScheduledRecordingService scheduledRecordingService)
        {
            this.cameraService = cameraService;
            this.scheduledRecordingService = scheduledRecordingService;
        }

        public string GetDefaultDiskId(WizardCamera wizardCamera, IList<ActionRule> deviceActionRules)
        {
            // Several cameras can share one serial number, and each one contributes configurations
            // for its own VideoSourceIndex.
            var cameras = cameraService.Cameras.Where(c => c.SerialNumber == wizardCamera.SerialNumber).ToList();

            if (!cameras.Any())
            {
                // Null means the camera service knows no camera with this serial number, so there
                // is no default disk to offer.
                return null;
            }

            var recordConfigurations = new List<ScheduledRecordConfiguration>();
            foreach (var cam in cameras)
            {
                var cameraRecordConfigs = scheduledRecordingService.ParseActionRulesToRecordConfigurations(
                    deviceActionRules,
                    cam.VideoSourceIndex,
                    wizardCamera.IsMultiplePortDevice,
                    wizardCamera.IsMultipleViewDevice);

                recordConfigurations.AddRange(cameraRecordConfigs);
            }

            // This can still be null when the action rules produced no configurations for any of
            // the cameras.
            var defaultDiskId = GetDefaultStorageId(recordConfigurations);
            Log.Info("Found default diskId: {0} for {1}", defaultDiskId, wizardCamera.SerialNumber);
            return defaultDiskId;
        }

        private static string GetDefaultStorageId(IList<ScheduledRecordConfiguration> recordConfigurations)
        {
            if (!recordConfigurations.Any())
            {
                return null;
            }

            // OrderBy sorts false before true, so the key !IsEnabled puts enabled configurations
            // first. The sort is stable, so [disabled A, enabled B, enabled C] yields B, and
            // [disabled A, disabled B] yields A.
            return recordConfigurations.OrderBy(EnabledBeforeDisabled)
                                       .First()
                                       .StorageId;
        }

        private static bool EnabledBeforeDisabled(ScheduledRecordConfiguration recordConfiguration)
        {
            return !recordConfiguration.IsEnabled;
        }
    }
}
