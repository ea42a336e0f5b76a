/*
 * Holds the Acap name and addon ID for remote access as compile-time constant strings.
 */
namespace CameraCompanion.RemoteAccess.Installation.Private
{
    internal static class RemoteAccessApplicationNames
    {
        public const string AcapName = "RemoteAccess";
        public const string AddonId = "axis-remoteaccess";
    }
}
