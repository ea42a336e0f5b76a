/*
 * Tokens for key=value pairs joined by '&' in stream options, such as streamprofile=NAME.
 */
namespace CameraCompanion.Recordings.ActionRules.Private
{
    internal static class StreamOptionsStrings
    {
        internal const string StreamProfileNameParameter = "streamprofile";
        internal const char EqualsSign = '=';
        internal const string Device = "device";
        internal const char Separator = '&';
        internal const string Camera = "camera";
    }
}
