/*
 * Overall outcome of an export run, from a media runtime failure to cancellation.
 */
namespace CameraCompanion.Recordings.Export.Private.RecordingExport
{
    internal enum ExportResult
    {
        MediaRuntimeException,
        AllExportsFailed,
        OneOrMoreFailed,
        AllExportsSuccessful,
        Canceled
    }
}
