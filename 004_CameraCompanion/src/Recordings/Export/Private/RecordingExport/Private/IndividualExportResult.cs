/*
 * Outcome of a single export, as opposed to the overall ExportResult.
 */
namespace CameraCompanion.Recordings.Export.Private.RecordingExport.Private
{
    internal enum IndividualExportResult
    {
        Successful,
        MediaRuntimeException,
        Failed
    }
}
