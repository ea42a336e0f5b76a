using Common.Settings;

namespace CameraCompanion.Recordings.Audio.Private
{
    /// <summary>
    /// Setting kept by <c>Settings.RecordingsVolumeSetting</c>.
    /// </summary>
    internal interface IRecordingsVolumeSetting : IReadWriteSetting<int>
    {
    }
}
