/*
 * Builds a media-frame write filter, the file writer, from FileWriterParameters.
 */
using Axis.MediaStreaming;
using CameraCompanion.Recordings.Playback.Scheduling;

namespace CameraCompanion.Recordings.Export.Private.RecordingExport.Private
{
    internal interface IFileWriterFactory
    {
        IWriteFilter<MediaFrame> GetFileWriter(FileWriterParameters parameters);
    }
}
