/*
 * Copies a camera record configuration field by field into a new instance, replacing only the
 * fifth constructor argument with false. The method name marks that change as the disabled form.
 */
using CameraCompanion.Recordings.ActionRules;

namespace CameraCompanion.Configuration.ConfigurationTasks.Private
{
    internal static class Convert
    {
        public static CameraRecordConfiguration ToDisabledConfiguration(
            CameraRecordConfiguration cameraRecordConfiguration)
        {
            return new CameraRecordConfiguration(
                cameraRecordConfiguration.OnDeviceSerialNumber,
                cameraRecordConfiguration.RecordingType,
                cameraRecordConfiguration.StreamProfile,
                cameraRecordConfiguration.StorageId,
                false,
                cameraRecordConfiguration.Schedules,
                cameraRecordConfiguration.MotionDetectionWindow,
                cameraRecordConfiguration.ActiveScheduleIds,
                cameraRecordConfiguration.PreBuffer,
                cameraRecordConfiguration.PostBuffer,
                cameraRecordConfiguration.ConditionDescriptions,
                cameraRecordConfiguration.EnabledActionRuleNames,
                cameraRecordConfiguration.RecordingGroupId);
        }
    }
}
