using Common.Settings;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd1
{
    /// <summary>
    /// Setting kept by <c>Settings.CameraExcludeMotionDetectionWindowName</c>.
    /// </summary>
    internal interface IExcludeMotionWindowNameSetting : IReadSetting<string>
    {
    }
}
