/*
 * Builds the recorder info request URIs. Each method forwards one fixed CGI path from the
 * constants to the shared recorder URI builder. Overloads accept a Device, an address with a port,
 * or a ConnectionInfo, so requests can be made at different stages of discovery.
 */
using System;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Contracts.Private;
using CameraCompanion.Devices.DeviceConnection;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.NvrInformation
{
    internal class NvrInfoRequestBuilder : INvrInfoRequestBuilder
    {
        private readonly INvrRequestBuilder nvrRequestBuilder;

        public NvrInfoRequestBuilder(INvrRequestBuilder nvrRequestBuilder)
        {
            this.nvrRequestBuilder = nvrRequestBuilder;
        }

        public Task<Uri> CreateGetHardewareIdRequestAsync(Device device)
        {
            return nvrRequestBuilder.BuildUriAsync(device, NvrInfoConstants.GetHardwareCgiPath);
        }

        public Task<Uri> CreateGetVersionRequestAsync(Device device)
        {
            return nvrRequestBuilder.BuildUriAsync(device, NvrInfoConstants.GetVersionCgiPath);
        }

        /// <summary>
        /// This overload lets the firmware version be queried before any Device or ConnectionInfo
        /// exists.
        /// </summary>
        public Task<Uri> CreateGetVersionRequestAsync(string address, int port)
        {
            return this.nvrRequestBuilder.BuildUriAsync(address, port, NvrInfoConstants.GetVersionCgiPath);
        }

        public Task<Uri> CreateGetSerialNumberRequestAsync(ConnectionInfo connectionInfo)
        {
            return nvrRequestBuilder.BuildUriAsync(connectionInfo, NvrInfoConstants.GetSerialCgiPath);
        }
    }
}
