using Axis.MediaStreaming;

namespace CameraCompanion.Media.Streaming.Private
{
    /// <summary>
    /// A filter for receiving events about the current data rate.
    /// </summary>
    internal interface IDataRateFilter : IWriteFilter<MediaFrame>
    {
        /// <summary>
        /// The output of the filter.
        /// </summary>
        new IWriteFilter<Axis.MediaStreaming.MediaFrame> Output { get; set; }
    }
}
