/*
 * Writes a media file: Start with format, path and signature choice, then write attributes and
 * frames, then Stop.
 */
using Axis.MediaStreaming;
using CameraCompanion.Cameras;

namespace CameraCompanion.Recordings.Export.Private.RecordingExport.Private
{
    internal interface IMediaFileWriter
    {
        void Start(ExportFormat fileFormat, string filePath, bool shouldAddSignature, string signaturePassword = null);
        void Stop();
        void WriteFileAttributes(Camera camera, AsfFileAttributes fileAttributes);
        void WriteMediaFrame(MediaFrame mediaFrame);
    }
}
