/*
 * Holds the CGI path used for NVR device discovery requests.
 */
namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.DeviceDiscovery
{
    internal class NvrDiscoveryConstants
    {
        public const string DiscoveryCgiPath = @"/axis-cgi/nvr/system/discover.cgi";
    }
}
