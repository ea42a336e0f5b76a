/*
 * Builds the request URIs that set an NVR's NTP address or read its NTP configuration.
 */
using System;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.Ntp
{
    internal interface INvrNtpRequestBuilder
    {
        Task<Uri> CreateSetNtpConfigurationRequestAsync(Device device, string ntpAddress);

        Task<Uri> CreateGetNtpConfigurationRequestAsync(Device device);
    }
}
