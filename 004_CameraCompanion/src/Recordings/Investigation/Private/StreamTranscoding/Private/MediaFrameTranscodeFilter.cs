using System.Linq;
using Axis.MediaStreaming;
using Axis.MediaStreaming.ServerClientConnection;
using CameraCompanion.Media.Streaming;

namespace CameraCompanion.Recordings.Investigation.Private.StreamTranscoding.Private
{
    /// <summary>
    /// Takes the recording stream: the media type (or VideoFormat) frame gives the video type, the video info frame
    /// the video details, and the first video frame creates the transcoder, which then gets every
    /// video frame. Stopping the stream drains the decoder before Output stops.
    /// </summary>
    internal class MediaFrameTranscodeFilter : IMediaFrameTranscodeFilter
    {
        private readonly IMediaFrameTranscoderProvider transcoderProvider;
        private readonly IAxisMediaTypeService mediaTypeService;
        private AxisMediaType videoMediaType;
        private VideoInformation videoInformation;
        private IMediaFrameTranscoder transcoder;

        public MediaFrameTranscodeFilter(IMediaFrameTranscoderProvider transcoderProvider, IAxisMediaTypeService mediaTypeService)
        {
            this.transcoderProvider = transcoderProvider;
            this.mediaTypeService = mediaTypeService;
        }

        public IWriteFilter<MediaFrame> Output { get; set; }

        public void Start()
        {
            transcoder = null;
            Output.Start();
        }

        public void Stop()
        {
            transcoder?.FlushDecoder();
            Output.Stop();
        }

        public FilterInfo GetFilterInfo() => new FilterInfo(nameof(MediaFrameTranscodeFilter), 1);

        public void Write(MediaFrame item)
        {
            switch (item.MajorFormat)
            {
                case MajorFormat.MediaType:
                case MajorFormat.VideoFormat:
                    var videoType = mediaTypeService.TryGetVideoType(mediaTypeService.GetMediaTypes(item));
                    if (videoType != null)
                    {
                        videoMediaType = new AxisMediaType(videoType);
                    }
                    break;
                case MajorFormat.VideoInfo:
                    videoInformation = new VideoInformation(VideoInfo.FromMediaFrame(item).TransformMetadataToVideo.Elements);
                    break;
                case MajorFormat.Video:
                    if (transcoder == null)
                    {
                        transcoder = transcoderProvider.CreateTranscoder(videoMediaType, videoInformation, Output);
                    }
                    transcoder.Transcode(item);
                    break;
            }
        }
    }
}
