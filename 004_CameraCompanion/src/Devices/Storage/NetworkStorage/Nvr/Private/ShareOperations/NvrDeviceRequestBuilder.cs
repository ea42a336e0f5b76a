/*
 * Builds the request URIs for creating, updating, deleting and listing devices on an NVR. Each
 * public method picks a CGI path from NvrDeviceRequestConstants and a parameter dictionary, then
 * hands both to the injected INvrRequestBuilder, which produces the final URI asynchronously.
 * Delete and list come in two overloads, one addressed by a Device and one by a ConnectionInfo.
 */
namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.ShareOperations
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using CameraCompanion.Devices.DeviceConnection;

    using static NvrDeviceRequestConstants;

    internal class NvrDeviceRequestBuilder : INvrDeviceRequestBuilder
    {
        private readonly INvrRequestBuilder nvrRequestBuilder;

        public NvrDeviceRequestBuilder(INvrRequestBuilder nvrRequestBuilder)
        {
            this.nvrRequestBuilder = nvrRequestBuilder;
        }
        
        /// <summary>
        /// Create and update send an identical parameter set and differ only in the CGI path they
        /// target.
        /// </summary>
        public Task<Uri> BuildCreateDeviceRequestUriAsync(Device device, string deviceId, string description, bool isEnabled)
        {
            return this.nvrRequestBuilder.BuildUriAsync(device, CreateDeviceCgiPath, CreateAddOrUpdateCgiParameters(deviceId, description, isEnabled));
        }

        public Task<Uri> BuildUpdateDeviceRequestUriAsync(Device device, string deviceId, string description, bool isEnabled)
        {
            return nvrRequestBuilder.BuildUriAsync(device, UpdateDeviceCgiPath, CreateAddOrUpdateCgiParameters(deviceId, description, isEnabled));
        }

        public Task<Uri> BuildDeleteDeviceRequestUriAsync(Device device, string deviceId)
        {
            return this.nvrRequestBuilder.BuildUriAsync(device, DeleteDeviceCgiPath, CreateDeleteCgiParameters(deviceId));
        }

        /// <summary>
        /// Builds the same delete request as the Device overload, but addressed through a
        /// ConnectionInfo.
        /// </summary>
        public Task<Uri> BuildDeleteDeviceRequestUriAsync(ConnectionInfo connectionInfo, string deviceId)
        {
            return this.nvrRequestBuilder.BuildUriAsync(connectionInfo, DeleteDeviceCgiPath, CreateDeleteCgiParameters(deviceId));
        }

        public Task<Uri> BuildListDevicesRequestUriAsync(Device device)
        {
            // Listing sends no parameters, so null is passed rather than an empty dictionary.
            return this.nvrRequestBuilder.BuildUriAsync(device, ListDevicesCgiPath, null);
        }

        public Task<Uri> BuildListDevicesRequestUriAsync(ConnectionInfo connectionInfo)
        {
            return this.nvrRequestBuilder.BuildUriAsync(connectionInfo, ListDevicesCgiPath, null);
        }

        /// <summary>
        /// The device id is sent under the "mac" key, and the flag becomes the literal text the NVR
        /// expects: isEnabled true gives enabled=yes, false gives enabled=no. A null description is
        /// kept as a null value in the dictionary.
        /// </summary>
        private static IReadOnlyDictionary<string, string> CreateAddOrUpdateCgiParameters(string deviceId, string description, bool isEnabled)
        {
            return new Dictionary<string, string>
            {
                { MacParameterName, deviceId },
                { DescriptionParameterName, description },
                { EnabledParameterName, isEnabled ? "yes" : "no" }
            };
        }

        /// <summary>
        /// Delete identifies the device only by the same "mac" key that create and update use.
        /// </summary>
        private static IReadOnlyDictionary<string, string> CreateDeleteCgiParameters(string deviceId)
        {
            return new Dictionary<string, string>
            {
                { MacParameterName, deviceId }
            };
        }
    }
}
