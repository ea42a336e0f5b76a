/*
 * Copies a file player into a destination folder asynchronously, and cleans that folder up.
 */
using System.Threading.Tasks;

namespace CameraCompanion.Recordings.Export.Private.RecordingExport.Private
{
    internal interface IFilePlayerExporter
    {
        Task<bool> CopyFilePlayerAsync(string destinationFolder);
        void CleanupDestinationFolder(string destinationFolder);
    }
}
