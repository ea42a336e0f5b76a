/*
 * Builds NVR request URIs for reading the IPv6 address and for enabling or disabling IPv6, each
 * from a Device.
 */
using System;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.Ipv6
{
    internal interface INvrIpv6RequestBuilder
    {
        Task<Uri> CreateGetIpv6AddressRequestAsync(Device device);

        Task<Uri> CreateEnableIpv6AddressRequestAsync(Device device);

        Task<Uri> CreateDisableIpv6AddressRequestAsync(Device device);
    }
}
