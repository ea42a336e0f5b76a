using Common.Settings;

namespace CameraCompanion.Recordings.Audio.Private
{
    /// <summary>
    /// Setting kept by <c>Settings.RecordingsMuteSetting</c>.
    /// </summary>
    internal interface IRecordingsMuteSetting : IReadWriteSetting<bool>
    {
    }
}
