/*
 * The two container formats a recording export can target: ASF or MP4.
 */
namespace CameraCompanion.Recordings.Export.Private.RecordingExport
{
    internal enum ExportFormat
    {
        Asf,
        Mp4,
    }
}
