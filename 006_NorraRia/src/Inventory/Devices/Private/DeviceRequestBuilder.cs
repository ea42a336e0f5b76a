/*
 * Turns device operations into Request objects: each method formats a device path through
 * IUriHelper so that ids are escaped, and methods that send data serialize a DTO with Newtonsoft
 * into the request body. The Request carries no HTTP verb; the caller picks it, which is why get,
 * remove and update device all share the "/devices/{0}" URI.
 */
using NorraRia.Common;
using NorraRia.Internal;
using Newtonsoft.Json;

namespace NorraRia.Inventory.Devices.Private
{
    internal class DeviceRequestBuilder : IDeviceRequestBuilder
    {
        private readonly IUriHelper uriHelper;
        public DeviceRequestBuilder(IUriHelper uriHelper)
        {
            this.uriHelper = uriHelper;
        }

        public Request BuildGetDevicesRequest()
        {
            var uri = uriHelper.BuildEncodedUrl("/devices");
            return new Request(uri);
        }

        public Request BuildGetDeviceRequest(string deviceId)
        {
            var uri = uriHelper.BuildEncodedUrl("/devices/{0}", deviceId);
            return new Request(uri);
        }
        
        public Request BuildGetDevicesFromFolderRequest(string id)
        {
            var uri = uriHelper.BuildEncodedUrl("/folders/{0}/devices", id);
            return new Request(uri);
        }

        public Request BuildAddDeviceRequest(DeviceToAddDto deviceToAddDto)
        {
            var uri = uriHelper.BuildEncodedUrl("/devices");
            // Serialization happens here, so the JsonProperty names and Required rules on the DTO
            // decide the body's shape.
            var jsonContent = JsonConvert.SerializeObject(deviceToAddDto);
            return new Request(uri, jsonContent);
        }

        public Request BuildRemoveDeviceRequest(string deviceId)
        {
            var uri = uriHelper.BuildEncodedUrl("/devices/{0}", deviceId);
            return new Request(uri);
        }

        public Request BuildUpdateDeviceRequest(string deviceId, DeviceToUpdateDto deviceToUpdateDto)
        {
            var uri = uriHelper.BuildEncodedUrl("/devices/{0}", deviceId);
            var jsonContent = JsonConvert.SerializeObject(deviceToUpdateDto);
            return new Request(uri, jsonContent);
        }

        /// <summary>
        /// One builder serves both listing and adding topics: with no DTO the request has no body,
        /// otherwise the topic is serialized into it.
        /// </summary>
        public Request BuildDeviceTopicsRequest(string deviceId, DeviceTopicToAddRequestDto topicToAdd = null)
        {
            var uri = uriHelper.BuildEncodedUrl(DevicesApiConstants.DeviceTopicsPath, deviceId);
            return topicToAdd == null ? new Request(uri) : new Request(uri, JsonConvert.SerializeObject(topicToAdd));
        }

        /// <summary>
        /// The two ids fill the first and second placeholders of the topic path, in that order.
        /// </summary>
        public Request BuildRemoveDeviceTopicRequest(string deviceId, string topicId)
        {
            var uri = uriHelper.BuildEncodedUrl(DevicesApiConstants.DeviceTopicPath, deviceId, topicId);
            return new Request(uri);
        }
    }
}
