using Common.Settings;

namespace CameraCompanion.Settings
{
    /// <summary>
    /// Setting kept by <c>Settings.RecordingsDirectorySetting</c>.
    /// </summary>
    internal interface IRecordingsDirectorySetting : IReadWriteSetting<string>
    {
    }
}
