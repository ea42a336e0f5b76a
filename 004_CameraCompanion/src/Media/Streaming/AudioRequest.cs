using System.Linq;

namespace CameraCompanion.Media.Streaming
{
    /// <summary>
    /// Available audio requests
    /// </summary>
    public enum AudioRequest
    {
        /// <summary>
        /// Audio is required and the stream should fail without it.
        /// </summary>
        AudioRequired,

        /// <summary>
        /// The stream should be initiated without audio from the start.
        /// </summary>
        NoAudio,
        
        /// <summary>
        /// The stream could run without audio, but it is a nice to have.
        /// </summary>
        Unessential
    }
}
