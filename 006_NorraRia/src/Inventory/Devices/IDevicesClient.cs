using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace NorraRia.Inventory.Devices
{
    /// <summary>
    ///     Provides access to devices
    /// </summary>
    public interface IDevicesClient
    {
        /// <summary>
        ///     Get all devices in the user domain
        /// </summary>
        /// <param name="ct">Cancellation token</param>
        /// <seealso cref="DeviceDto"/>
        Task<Response<IReadOnlyList<DeviceDto>>> GetAllDevicesAsync(CancellationToken ct);

        /// <summary>
        ///     Add a device to be managed
        /// </summary>
        /// <param name="deviceSerial">The device serial number to be added</param>
        /// <param name="deviceName">The device name of the device to be added</param>
        /// <param name="agentId">The id of the agent to which the device is connected</param>
        /// <param name="folderId">The id of the folder for the device to reside in</param>
        /// <param name="ct">Cancellation token</param>
        /// <seealso cref="DeviceDto"/>
        Task<Response<DeviceDto>> AddDeviceAsync(
            string deviceSerial, string deviceName, string agentId, string folderId, CancellationToken ct);

        /// <summary>
        ///     Remove a device thereby unregistering it
        /// </summary>
        /// <param name="deviceId">The id of the device to be unregistered</param>
        /// <param name="ct">Cancellation token</param>
        /// <returns>Response containing an indicator of the device unregistration result</returns>
        Task<Response> RemoveDeviceAsync(string deviceId, CancellationToken ct);

        /// <summary>
        ///     Get all the devices in a particular folder
        /// </summary>
        /// <param name="folderId">The folder id of which to find the devices.</param>
        /// <param name="ct">Cancellation token</param>
        /// <returns>Response wrapping collection of devices</returns>
        /// <seealso cref="DeviceDto"/>
        Task<Response<IReadOnlyList<DeviceDto>>> GetDevicesFromFolderAsync(string folderId, CancellationToken ct);

        /// <summary>
        ///     Get a specific device
        /// </summary>
        /// <param name="deviceId">The device id of the device to fetch</param>
        /// <param name="ct">Cancellation token</param>
        /// <returns>
        ///     Response containing a device dto if the endpoint returns a status
        ///     of <see cref="ResponseStatus.Ok"/>
        /// </returns>
        /// <seealso cref="DeviceDto"/>
        Task<Response<DeviceDto>> GetDeviceAsync(string deviceId, CancellationToken ct);

        /// <summary>
        ///     Move a device to another folder
        /// </summary>
        /// <param name="deviceId">The device id of the device to be moved</param>
        /// <param name="folderId">The id of the folder to which to move the device to.
        ///     If set to null the device will be moved to the root folder</param>
        /// <param name="ct">Cancellation token</param>
        /// <param name="newDeviceName"> An optional new name for the device </param>
        /// <returns>Response containing if the device was successfully moved</returns>
        Task<Response> UpdateDeviceAsync(
            string deviceId, string folderId, CancellationToken ct, string newDeviceName = null);

        /// <summary>
        ///     Get the event topics that a device forwards
        /// </summary>
        /// <param name="deviceId">The device id of the device</param>
        /// <param name="ct">Cancellation token</param>
        /// <returns>Response wrapping the topics of the device</returns>
        Task<Response<IReadOnlyList<DeviceTopicsResponseDto>>> GetDeviceEventTopicsAsync(string deviceId, CancellationToken ct);

        /// <summary>
        ///     Add an event topic for a device to forward
        /// </summary>
        /// <param name="deviceId">The device id of the device</param>
        /// <param name="eventTopic">The event topic to add</param>
        /// <param name="ct">Cancellation token</param>
        /// <returns>Response containing if the topic was added</returns>
        Task<Response> AddDeviceEventTopicAsync(string deviceId, string eventTopic, CancellationToken ct);

        /// <summary>
        ///     Remove an event topic from a device
        /// </summary>
        /// <param name="deviceId">The device id of the device</param>
        /// <param name="topicId">The id of the topic, as returned with the device's topics</param>
        /// <param name="ct">Cancellation token</param>
        /// <returns>Response containing if the topic was removed</returns>
        Task<Response> RemoveDeviceEventTopicAsync(string deviceId, string topicId, CancellationToken ct);
    }
}
