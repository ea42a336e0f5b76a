/*
 * Link type names, each equal to its own identifier through nameof.
 */
namespace CameraCompanion.Sites.InternetSites.Private { 
    internal static class LinkType {
        public const string RecordedVideoProvider = nameof(RecordedVideoProvider);
        public const string Tunnel = nameof(Tunnel);
    }
}
