/*
 * Pairs a camera's continuous and motion record configurations. Unlike ConfigurationInfo, the
 * constructor does not check its arguments, so either property can hold null.
 */
using CameraCompanion.Recordings.ActionRules;

namespace CameraCompanion.Configuration.ConfigurationTasks.Private
{
    internal class RecordConfigurationInfo
    {
        public RecordConfigurationInfo(CameraRecordConfiguration continuousRecordConfiguration, CameraRecordConfiguration motionRecordConfiguration)
        {
            ContinuousRecordConfiguration = continuousRecordConfiguration;
            MotionRecordConfiguration = motionRecordConfiguration;
        }

        public CameraRecordConfiguration ContinuousRecordConfiguration { get; private set; }

        public CameraRecordConfiguration MotionRecordConfiguration { get; private set; }
    }
}
