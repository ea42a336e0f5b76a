using Common.Settings;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd1
{
    /// <summary>
    /// Setting kept by <c>Settings.CameraMotionDetectionWindowName</c>.
    /// </summary>
    internal interface IMotionWindowNameSetting : IReadSetting<string>
    {
    }
}
