/*
 * Builds the three IPv6 request URIs through the shared NVR request builder. One reads the IPv6
 * config with no parameters, and two write to the set path carrying the fixed enable or disable
 * parameters.
 */
namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.Ipv6
{
    using System;
    using System.Threading.Tasks;

    using Axis.Vapix;

    internal class NvrIpv6RequestBuilder : INvrIpv6RequestBuilder
    {
        private readonly INvrRequestBuilder nvrRequestBuilder;

        public NvrIpv6RequestBuilder(INvrRequestBuilder nvrRequestBuilder)
        {
            this.nvrRequestBuilder = nvrRequestBuilder;
        }

        public Task<Uri> CreateGetIpv6AddressRequestAsync(Device device)
        {
            return this.nvrRequestBuilder.BuildUriAsync(device, NvrIpv6Constants.GetIpv6AddressCgiPath, null);
        }
        
        public Task<Uri> CreateEnableIpv6AddressRequestAsync(Device device)
        {
            // Enable and disable hit the same path, and only the parameter set decides which
            // change is made.
            return this.nvrRequestBuilder.BuildUriAsync(device, NvrIpv6Constants.SetIpv6CgiPath, NvrIpv6Constants.GetEnableIpv6Parameters);
        }

        public Task<Uri> CreateDisableIpv6AddressRequestAsync(Device device)
        {
            return this.nvrRequestBuilder.BuildUriAsync(device, NvrIpv6Constants.SetIpv6CgiPath, NvrIpv6Constants.GetDisableIpv6Parameters);
        }
    }
}
