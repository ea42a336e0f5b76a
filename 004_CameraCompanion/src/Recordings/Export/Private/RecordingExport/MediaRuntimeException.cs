using Axis.MediaStreaming;

namespace CameraCompanion.Recordings.Export.Private.RecordingExport
{
    /// <summary>
    /// Exception thrown in cases that indicates that Windows Media Format Runtime
    /// is not available on client.
    /// </summary>
    internal class MediaRuntimeException : MediaException
    {
        /// <summary>
        /// The message is fixed, so callers can tell this case apart only by the exception type.
        /// </summary>
        public MediaRuntimeException()
            : base("Windows Media Format Runtime is not available.")
        {
        }
    }
}
