/*
 * Builds the request URI for reading an NVR's IPv4 configuration from a Device.
 */
using System;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.Ipv4
{
    internal interface INvrIpv4RequestBuilder
    {
        Task<Uri> CreateGetIpv4ConfigurationRequestAsync(Device device);
    }
}
