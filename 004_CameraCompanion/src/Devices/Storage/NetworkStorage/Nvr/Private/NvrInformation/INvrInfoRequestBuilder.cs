/*
 * Builds NVR request URIs for the hardware ID and version from a Device, the version from a raw
 * address and port, and the serial number from ConnectionInfo.
 */
using System;
using System.Threading.Tasks;
using CameraCompanion.Devices.DeviceConnection;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.NvrInformation
{
    internal interface INvrInfoRequestBuilder
    {
        Task<System.Uri> CreateGetHardewareIdRequestAsync(Device device);

        Task<System.Uri> CreateGetVersionRequestAsync(Device device);

        Task<System.Uri> CreateGetVersionRequestAsync(string address, int port);

        Task<System.Uri> CreateGetSerialNumberRequestAsync (ConnectionInfo connectionInfo);
    }
}
