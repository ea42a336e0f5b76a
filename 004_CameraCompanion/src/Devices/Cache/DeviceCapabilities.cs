/*
 * Holds an immutable set of feature flags for one device. Every flag is fixed by the constructor,
 * and any flag not passed is false, so a default-constructed instance reports no support for
 * anything.
 */
namespace CameraCompanion.Devices.Cache
{
    public class DeviceCapabilities
    {
        /// <summary>
        /// Every parameter is optional and defaults to false, so callers name only the flags a
        /// device has, as in new DeviceCapabilities(hasPirSupport: true).
        /// </summary>
        public DeviceCapabilities(bool hasApplicationSupport = false, bool hasPirSupport = false, bool hasVmd3Support = false, bool hasVmd4Support = false,
                                  bool hasVmdLiteSupport = false, bool hasLightSupport = false, bool hasLocalStorageSupport = false, bool hasNetworkStorageSupport = false,
                                  bool hasDiskApi = false )
        {
            HasApplicationSupport = hasApplicationSupport;
            HasPirSupport = hasPirSupport;
            HasVmd3Support = hasVmd3Support;
            HasVmd4Support = hasVmd4Support;
            HasVmdLiteSupport = hasVmdLiteSupport;
            HasLightSupport = hasLightSupport;
            HasLocalStorageSupport = hasLocalStorageSupport;
            HasNetworkStorageSupport = hasNetworkStorageSupport;
            // The parameter is named hasDiskApi, but its value is stored in HasDiskCapabilities.
            HasDiskCapabilities = hasDiskApi;
        }

        public bool HasApplicationSupport { get; }

        public bool HasPirSupport { get; }

        public bool HasVmd3Support { get; }

        public bool HasVmd4Support { get; }

        public bool HasVmdLiteSupport { get; }

        public bool HasLightSupport { get; }

        public bool HasLocalStorageSupport { get; }

        public bool HasNetworkStorageSupport { get; }

        public bool HasDiskCapabilities { get; }
    }
}
