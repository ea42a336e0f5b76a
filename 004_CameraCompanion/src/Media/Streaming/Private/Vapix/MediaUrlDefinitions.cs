/*
 * Holds RTSP URL templates and the query parameter names and values used to build media stream
 * URLs. The templates use composite-format placeholders, so string.Format fills them, and the
 * query text goes after media.amp.
 */
namespace CameraCompanion.Media.Streaming.Private.Vapix
{
    internal static class MediaUrlDefinitions
    {
        internal const string MediaRtspUrlFormat = "rtsp://{0}:{1}/axis-media/media.amp?{2}";
        internal const string ConnectMediaRtspUrlFormat = "rtsp://{0}/axis-media/media.amp?{1}";
        /// <summary>
        /// Uses the loopback host and has no '?' before {0}, so a non-empty value must bring its
        /// own '?', e.g. "?camera=1".
        /// </summary>
        internal const string RtspClientSessionUrlFormat = "rtsp://127.0.0.1/axis-media/media.amp{0}";

        internal const string CameraParameter = "camera";
        internal const string DeviceParameter = "device";
        internal const string PullParameter = "pull";
        internal const string RecordingIdParameter = "recordingid";
        internal const string FrameRateParameter = "fps";
        internal const string ResolutionParameter = "resolution";
        internal const string CompressionParameter = "compression";
        internal const string RotationParameter = "rotation";
        internal const string OverviewParameter = "overview";
        internal const string ShowClockParameter = "clock";
        internal const string ShowDateParameter = "date";
        internal const string ShowTextParameter = "text";
        internal const string ShowOverlayImageParameter = "overlayimage";
        internal const string VideoCodecParameter = "videocodec";
        internal const string StreamProfileParameter = "streamprofile";
        internal const string VideoKeyFrameIntervalParameter = "videokeyframeinterval";
        internal const string HasAudioParameter = "audio";
        internal const string AnalyticsParameter = "analytics";
        internal const string EventParameter = "event";      
        internal const string EventTopicParamter = "eventtopic";

        internal const string MjpegVideoCodecValue = "jpeg";
        internal const string Mpeg4VideoCodecValue = "mpeg4";
        internal const string H264VideoCodecValue = "h264";
        internal const string BoundingBoxValue = "box";
        internal const string PolygonValue = "polygon";
        /// <summary>
        /// Two topic filters joined by '|'; only the first has a {0} slot, so one format argument
        /// completes the whole value.
        /// </summary>
        internal const string Vmd3EventTopicValueFormat =
            "onvif:RuleEngine/axis:VMD3/vmd3_video_{0}//." + 
            "|" +
            "onvif:RuleEngine/axis:VMD3/xinternal_1//.";
        internal const int Vmd3FrameRateValue = 12;
        internal const int DefaultVmdLiteFrameRateValue = 15;
        internal const string OnValue = "on";
        /// <summary>
        /// Flags are written into query values as the strings "0" and "1".
        /// </summary>
        internal const string DisabledValue = "0";
        internal const string EnabledValue = "1";
    }
}
