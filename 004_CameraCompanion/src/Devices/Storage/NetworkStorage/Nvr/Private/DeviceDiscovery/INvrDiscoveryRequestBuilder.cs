/*
 * Builds the request URI that asks an NVR device for the devices it reports.
 */
using System;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.DeviceDiscovery
{
    internal interface INvrDiscoveryRequestBuilder
    {
        Task<Uri> CreateGetDevicesRequestAsync(Device device);
    }
}
