using System;
using Axis.MediaStreaming;
using CameraCompanion.Media.Streaming;

namespace CameraCompanion.Recordings.Investigation.Private.StreamTranscoding.Private
{
    /// <summary>
    /// Picks the transcoder for the stream's video type. Motion JPEG frames are JPEG pictures
    /// already and pass on as they are; no decoder is available here for other video types
    /// (H.264/H.265 need the system's decoder media object), so those raise a MediaException.
    /// </summary>
    internal class MediaFrameTranscoderProvider : IMediaFrameTranscoderProvider
    {
        public IMediaFrameTranscoder CreateTranscoder(AxisMediaType videoMediaType, VideoInformation videoInformation, IWriteFilter<MediaFrame> outputFilter)
        {
            if (videoMediaType != null && videoMediaType.MediaType.Equals("video/JPEG", StringComparison.OrdinalIgnoreCase))
            {
                return new JpegFrameTranscoder(outputFilter);
            }

            throw new MediaException($"No decoder is available for the video type {videoMediaType?.MediaType ?? "(unknown)"}.");
        }

        private class JpegFrameTranscoder : IMediaFrameTranscoder
        {
            private readonly IWriteFilter<MediaFrame> outputFilter;

            public JpegFrameTranscoder(IWriteFilter<MediaFrame> outputFilter)
            {
                this.outputFilter = outputFilter;
            }

            public void Transcode(MediaFrame mediaFrame)
            {
                outputFilter.Write(new JpegFrame(mediaFrame.StartTime, mediaFrame.GetData()));
            }

            public void FlushDecoder()
            {
            }
        }
    }
}
