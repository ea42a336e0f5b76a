/*
 * Supplies the default pre- and post-buffer durations for motion-triggered recording as a
 * read-only setting; the default post-buffer, 30000, is six times the pre-buffer of 5000.
 */
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.Recordings.ActionRules.Private;
using Common.Settings;

namespace CameraCompanion.Settings
{
    internal class DefaultMotionDetectionBufferDurations : ApplicationReadOnlySetting<BufferDurationsSerializable>,
        IDefaultMotionBuffersSetting
    {
        public DefaultMotionDetectionBufferDurations() : base(new BufferDurationsSerializable
        {
            PreBuffer = 5000,
            PostBuffer = 30000
        })
        {
        }
    }
}
