using System;
using System.Threading.Tasks;
using Axis.MediaStreaming;
using Axis.MediaStreaming.DataStreaming;
using CameraCompanion.Media.StreamingSessions;

namespace CameraCompanion.Media.Streaming
{
    /// <summary>
    /// Service responsible for creating live and playback filter threads. The filter threads can 
    /// then be used to create video filter chains which established streaming connections and 
    /// negotiates and runs streaming sessions with an RTSP server. The server being a camera, a 
    /// recording, or connecting to a stream, such as an ISN stream or unicast from VAST.
    /// </summary>
    public interface IFilterThreadProvider
    {
        /// <summary>
        /// Create a live video filter thread.
        /// </summary>
        /// <param name="dataChannel">The data channel to further use in the video filter chain.</param>
        /// <param name="liveConnectionPoint">The connection to use as a video source in the video filter chain.</param>
        Task<IFilterThread> CreateLiveThreadAsync(LiveConnectionPoint liveConnectionPoint, IExtendedDataChannel dataChannel);

        /// <summary>
        /// Create a playback video filter thread.
        /// </summary>
        /// <param name="serverInformation">The media server information.</param>
        /// <param name="dataChannel">The data channel to further use in the video filter chain.</param>
        /// <param name="videoInfoAction">The action to invoke when played back video changes</param>
        Task<IFilterThread> CreatePlaybackThreadAsync(MediaServerInformation serverInformation, PlaybackConfiguration playbackConfiguration, DateTime? startTime,
            IExtendedDataChannel dataChannel, Action<VideoInformation> videoInfoAction, double frameRateLimit, double frameRate);

        /// <summary>
        /// Creates a thread for running a filter chain that writes to a recording droplet (or a 
        /// regular file).
        /// </summary>
        /// <param name="recordingIdentifier">The local identifier, usually a filename, to identify
        ///     what to open in the RTSP server session.</param>
        /// <param name="startTime">The timestamp to start streaming from.</param>
        /// <param name="stopTime">The timestamp on which the output writing should stop.</param>
        Task<IFilterThread> CreateRecordingOutputThreadAsync(MediaServerInformation serverInformation, string recordingIdentifier,
            DateTime startTime, DateTime stopTime, IWriteFilter<MediaFrame> outputFilter, string threadType, double frameRate = 30.0, bool discardAudio = false);
    }
}
