using CameraCompanion.Recordings.Export.Private.RecordingExport;
using Common.Settings;

namespace CameraCompanion.Recordings.Export
{
    /// <summary>
    /// Setting kept by <c>Settings.ExportFormatSetting</c>.
    /// </summary>
    internal interface IExportFormatSetting : IReadWriteSetting<ExportFormatSerializable>
    {
    }
}
