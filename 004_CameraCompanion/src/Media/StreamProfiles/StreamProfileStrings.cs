/*
 * Constants for composing stream profile parameter text. It holds the '&' and '=' separator
 * characters and parameter keys for audio, video codec, resolution, frame rate, camera, device,
 * Zipstream settings and GOP length.
 */
namespace CameraCompanion.Media.StreamProfiles
{
    internal static class StreamProfileStrings
    {
        public const char Separator = '&';
        public const char EqualsSign = '=';

        public const string Audio = "audio";
        public const string Videocodec = "videocodec";
        public const string Resolution = "resolution";
        public const string Framerate = "fps"; // this should be "framerate", but Legacy Support BC!
        public const string Camera = "camera";
        public const string Device = "device";

        public const string ZipStreamStrength = "videozstrength";

        public const string ZipStreamGopMode = "videozgopmode";

        public const string ZipStreamMaxGopLength = "videozmaxgoplength";

        public const string ZipStreamFpsMode = "videozfpsmode";

        public const string ZipStreamFrameSkipMode = "videoframeskipmode";

        public const string GopLength = "videokeyframeinterval";
    }
}
