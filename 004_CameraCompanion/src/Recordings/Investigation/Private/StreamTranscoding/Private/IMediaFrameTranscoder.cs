/*
 * Transcodes media frames one at a time, with a separate call to flush the decoder.
 */
using Axis.MediaStreaming;
using System.Runtime.InteropServices.ComTypes;
using System.Security;

namespace CameraCompanion.Recordings.Investigation.Private.StreamTranscoding.Private
{
    internal interface IMediaFrameTranscoder
    {
        void Transcode(MediaFrame mediaFrame);
        void FlushDecoder();
    }
}
