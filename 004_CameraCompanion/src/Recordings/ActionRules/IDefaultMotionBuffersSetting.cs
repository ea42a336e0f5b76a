using CameraCompanion.Recordings.ActionRules.Private;
using Common.Settings;

namespace CameraCompanion.Recordings.ActionRules
{
    /// <summary>
    /// Setting kept by <c>Settings.DefaultMotionDetectionBufferDurations</c>.
    /// </summary>
    internal interface IDefaultMotionBuffersSetting : IReadSetting<BufferDurationsSerializable>
    {
    }
}
