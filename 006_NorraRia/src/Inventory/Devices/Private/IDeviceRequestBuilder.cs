using NorraRia.Common;

namespace NorraRia.Inventory.Devices.Private
{
    /// <summary>
    ///     Interface for classes that build requests for using devices endpoints
    /// </summary>
    internal interface IDeviceRequestBuilder
    {
        /// <summary>
        ///     Build a request to get all the devices in the user's domain`
        /// </summary>
        /// <returns>The built request</returns>
        Request BuildGetDevicesRequest();

        /// <summary>
        ///     Build a request to get a specific device in the service
        /// </summary>
        /// <param name="deviceId">The device id of the device to get</param>
        /// <returns>The built request</returns>
        Request BuildGetDeviceRequest(string deviceId);

        /// <summary>
        ///     Build a request to get all the devices in a specific folder`
        /// </summary>
        /// <param name="id">The id of the folder</param>
        /// <returns>The built request</returns>
        Request BuildGetDevicesFromFolderRequest(string id);

        /// <summary>
        ///     Build a request to add a device to manage
        /// </summary>
        /// <param name="deviceToAddDto">The device to add</param>
        /// <returns>The built request</returns>
        Request BuildAddDeviceRequest(DeviceToAddDto deviceToAddDto);

        /// <summary>
        ///     Build a request to unregister a device in the service
        /// </summary>
        /// <param name="deviceId">The device id of the device to remove</param>
        /// <returns>The built request</returns>
        Request BuildRemoveDeviceRequest(string deviceId);

        /// <summary>
        ///     Build a request to update device
        /// </summary>
        /// <param name="deviceId">The device id of the device to update</param>
        /// <param name="deviceToUpdateDto">The device update dto</param>
        /// <returns>The built request</returns>
        Request BuildUpdateDeviceRequest(string deviceId, DeviceToUpdateDto deviceToUpdateDto);

        /// <summary>
        ///     Build a request for the event topics of a device; GET lists them, POST with a
        ///     topic adds one
        /// </summary>
        Request BuildDeviceTopicsRequest(string deviceId, DeviceTopicToAddRequestDto topicToAdd = null);

        /// <summary>
        ///     Build a request to remove an event topic from a device
        /// </summary>
        Request BuildRemoveDeviceTopicRequest(string deviceId, string topicId);
    }
}
