using Common.Settings;

namespace CameraCompanion.Media.Snapshot
{
    /// <summary>
    /// Setting kept by <c>Settings.SnapshotDirectorySetting</c>.
    /// </summary>
    internal interface ISnapshotDirectorySetting : IReadWriteSetting<string>
    {
    }
}
