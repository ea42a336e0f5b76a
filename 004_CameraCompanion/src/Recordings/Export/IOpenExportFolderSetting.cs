using Common.Settings;

namespace CameraCompanion.Recordings.Export
{
    /// <summary>
    /// Setting kept by <c>Settings.OpenExportFolderSetting</c>.
    /// </summary>
    internal interface IOpenExportFolderSetting : IReadWriteSetting<bool>
    {
    }
}
