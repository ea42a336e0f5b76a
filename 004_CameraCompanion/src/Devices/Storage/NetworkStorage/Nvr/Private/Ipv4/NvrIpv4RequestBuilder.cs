/*
 * Builds the URI for the NVR's IPv4 configuration request by passing the fixed CGI path and the
 * device to the shared INvrRequestBuilder, which does the actual URI construction.
 */
using System;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.Ipv4
{
    internal class NvrIpv4RequestBuilder : INvrIpv4RequestBuilder
    {
        private const string GetIpv4ConfigurationCgiPath = "/axis-cgi/nvr/network/getipv4config.cgi";
        private readonly INvrRequestBuilder nvrRequestBuilder;

        public NvrIpv4RequestBuilder(INvrRequestBuilder nvrRequestBuilder)
        {
            this.nvrRequestBuilder = nvrRequestBuilder;
        }

        public Task<Uri> CreateGetIpv4ConfigurationRequestAsync(Device device)
        {
            return this.nvrRequestBuilder.BuildUriAsync(device, GetIpv4ConfigurationCgiPath);
        }
    }
}
