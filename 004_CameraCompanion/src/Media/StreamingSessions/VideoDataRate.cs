namespace CameraCompanion.Media.StreamingSessions
{
    /// <summary>
    /// The current data rate of one video view's stream, in bytes per second; 0 when the stream
    /// stopped or restarts.
    /// </summary>
    public class VideoDataRate
    {
        public VideoDataRate(VideoId videoId, double currentDataRate)
        {
            VideoId = videoId;
            CurrentDataRate = currentDataRate;
        }

        public VideoId VideoId { get; }

        public double CurrentDataRate { get; }
    }
}
