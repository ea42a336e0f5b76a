using System;
using CameraCompanion.Media.Streaming;

namespace CameraCompanion.Media.StreamingSessions
{
    public class PlaybackConnectionPoint : ConnectionPoint
    {
        public PlaybackConnectionPoint(MediaServerInformation mediaServerInformation, Guid identifier, Action<VideoInformation> videoInfoAction,
            PlaybackConfiguration playbackConfiguration, double frameRateLimit, double videoFrameRate)
            : base(mediaServerInformation, identifier)
        {
            VideoInfoAction = videoInfoAction;
            PlaybackConfiguration = playbackConfiguration;
            FrameRateLimit = frameRateLimit;
            VideoFrameRate = videoFrameRate;
        }

        public Action<VideoInformation> VideoInfoAction { get; }

        public PlaybackConfiguration PlaybackConfiguration { get; }

        /// <summary>
        /// Changed by the playback view model with the speed; read when a stream is started.
        /// </summary>
        public double FrameRateLimit { get; set; }

        public double VideoFrameRate { get; }
    }
}
