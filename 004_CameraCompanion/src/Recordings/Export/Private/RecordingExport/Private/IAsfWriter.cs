namespace CameraCompanion.Recordings.Export.Private.RecordingExport.Private
{
    using Axis.MediaStreaming;

    /// <summary>
    /// A file writer filter that FileWriterFactory hands out for its export format.
    /// </summary>
    internal interface IAsfWriter : IWriteFilter<MediaFrame>
    {
    }
}
