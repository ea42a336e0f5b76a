/*
 * A file that can be deleted if it exists, with a bool result.
 */
namespace CameraCompanion.Recordings.Export.Private.RecordingExport.Private
{
    internal interface IFile
    {
        bool DeleteIfExisting();
    }
}
