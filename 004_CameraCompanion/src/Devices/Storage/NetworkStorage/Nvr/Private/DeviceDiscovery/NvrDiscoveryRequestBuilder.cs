/*
 * Builds the URI for asking an NVR for its discovered devices, using the shared discovery CGI
 * path.
 */
namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.DeviceDiscovery
{
    using System;
    using System.Threading.Tasks;

    using Axis.Vapix;

    internal class NvrDiscoveryRequestBuilder : INvrDiscoveryRequestBuilder
    {
        private readonly INvrRequestBuilder nvrRequestBuilder;

        public NvrDiscoveryRequestBuilder(INvrRequestBuilder nvrRequestBuilder)
        {
            this.nvrRequestBuilder = nvrRequestBuilder;
        }

        public Task<Uri> CreateGetDevicesRequestAsync(Device device)
        {
            // Discovery takes no parameters, so null is passed for the dictionary.
            return this.nvrRequestBuilder.BuildUriAsync(device, NvrDiscoveryConstants.DiscoveryCgiPath, null);
        }
    }
}
