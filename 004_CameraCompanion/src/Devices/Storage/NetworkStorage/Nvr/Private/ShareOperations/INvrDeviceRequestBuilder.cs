/*
 * Builds NVR request URIs for creating, updating, deleting and listing device entries, each
 * identified by a deviceId. Create and update also carry a description and an enabled flag. Delete
 * and list have overloads that take raw ConnectionInfo instead of a Device.
 */
using System;
using System.Threading.Tasks;
using CameraCompanion.Devices.DeviceConnection;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.ShareOperations
{
    internal interface INvrDeviceRequestBuilder
    {
        Task<Uri> BuildCreateDeviceRequestUriAsync(Device device, string deviceId, string description, bool isEnabled);

        Task<Uri> BuildUpdateDeviceRequestUriAsync(Device device, string deviceId, string description, bool isEnabled);

        Task<Uri> BuildDeleteDeviceRequestUriAsync(Device device, string deviceId);

        Task<Uri> BuildDeleteDeviceRequestUriAsync(ConnectionInfo connectionInfo, string deviceId);

        Task<Uri> BuildListDevicesRequestUriAsync(Device device);

        Task<Uri> BuildListDevicesRequestUriAsync(ConnectionInfo connectionInfo);
    }
}
