using System.Collections.Generic;

namespace NorraRia.Inventory.Devices.Private
{
    /// <summary>
    ///     Interface for parser that parses raw content into device responses
    /// </summary>
    internal interface IDeviceResponseParser
    {
        /// <summary>
        ///     Parse get devices content
        /// </summary>
        /// <param name="content">The json content</param>
        /// <returns>
        ///     Response containing the list of devices or null if the response is not successful
        /// </returns>
        Response<IReadOnlyList<DeviceDto>> ParseGetDevicesResponse(string content);

        /// <summary>
        ///     Parse get devices from folder content
        /// </summary>
        /// <param name="content">The json content</param>
        /// <returns>
        ///     Response containing list of devices or null if the response is not successful
        /// </returns>
        Response<IReadOnlyList<DeviceDto>> ParseGetDevicesFromFolderResponse(string content);

        /// <summary>
        ///     Parse add device content
        /// </summary>
        /// <param name="content">The json content</param>
        /// <returns>
        ///     Response containing the device to add or null if the response is not successful
        /// </returns>
        Response<DeviceDto> ParseAddDeviceResponse(string content);

        /// <summary>
        ///     Parse get device content
        /// </summary>
        /// <param name="content">The json content</param>
        /// <returns>
        ///     Response containing the device or null if the response is not successful
        /// </returns>
        Response<DeviceDto> ParseGetDeviceResponse(string content);
    }
}
