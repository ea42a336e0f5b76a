using System;
using CameraCompanion.Media.Streaming;

namespace CameraCompanion.Media.StreamingSessions
{
    public class LiveConnectionPoint : ConnectionPoint
    {
        public LiveConnectionPoint(MediaServerInformation mediaServerInformation, Guid identifier, Action<VideoInformation> videoInfoAction,
            Action<DataRate> updateDataRateAction, ILiveMediaConfiguration liveMediaConfiguration)
            : base(mediaServerInformation, identifier)
        {
            VideoInfoAction = videoInfoAction;
            UpdateDataRateAction = updateDataRateAction;
            LiveMediaConfiguration = liveMediaConfiguration;
        }

        public Action<VideoInformation> VideoInfoAction { get; }

        public Action<DataRate> UpdateDataRateAction { get; }

        public ILiveMediaConfiguration LiveMediaConfiguration { get; }
    }
}
