using Common.Settings;

namespace CameraCompanion.Recordings.Thumbnails
{
    /// <summary>
    /// Setting kept by <c>Settings.CameraSelectionControlHeightRecordings</c>.
    /// </summary>
    internal interface ICameraSelectionControlHeightRecordingsSetting : IReadWriteSetting<double>
    {
    }
}
