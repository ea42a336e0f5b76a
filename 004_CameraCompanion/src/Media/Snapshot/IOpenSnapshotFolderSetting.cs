using Common.Settings;

namespace CameraCompanion.Media.Snapshot
{
    /// <summary>
    /// Setting kept by <c>Settings.OpenSnapshotFolderSetting</c>.
    /// </summary>
    internal interface IOpenSnapshotFolderSetting : IReadWriteSetting<bool>
    {
    }
}
