using System;
using Axis.Core.Logging;
using Axis.MediaStreaming;
using CameraCompanion.Media.Streaming;
using CameraCompanion.Recordings.Investigation.Private.StreamTranscoding.Private.DirectShow;

namespace CameraCompanion.Recordings.Investigation.Private.StreamTranscoding.Private
{
    /// <summary>
    /// Builds the transcoder for the stream's video type: H.264 is decoded by the system's H.264
    /// decoder media object; other video types have no decoder here and raise a MediaException.
    /// </summary>
    internal class MediaFrameTranscoderProvider : IMediaFrameTranscoderProvider
    {
        private const string H264MediaType = "video/H264";
        /// <summary>
        /// The system's H.264 video decoder, which is a DirectX media object as well.
        /// </summary>
        private static readonly Guid H264DecoderClassId = new Guid("62CE7E72-4C71-4D20-B15D-452831A87D9D");
        private readonly IJpegEncoder jpegEncoder;

        public MediaFrameTranscoderProvider(IJpegEncoder jpegEncoder)
        {
            this.jpegEncoder = jpegEncoder;
        }

        public IMediaFrameTranscoder CreateTranscoder(AxisMediaType videoMediaType, VideoInformation videoInformation, IWriteFilter<MediaFrame> outputFilter)
        {
            if (videoMediaType == null || !videoMediaType.MediaType.Equals(H264MediaType, StringComparison.OrdinalIgnoreCase))
            {
                throw new MediaException($"No decoder is available for the video type {videoMediaType?.MediaType ?? "(none given)"}.");
            }

            return new MediaFrameTranscoder(CreateH264Decoder(), jpegEncoder, outputFilter);
        }

        protected virtual IMediaObject CreateH264Decoder()
        {
            try
            {
                return (IMediaObject)Activator.CreateInstance(Type.GetTypeFromCLSID(H264DecoderClassId, true));
            }
            catch (Exception e) when (e.IsNotFatal())
            {
                throw new MediaException(e, "The system's H.264 decoder is not available.");
            }
        }
    }
}
