/*
 * Wraps the NorraRia devices client and turns its responses into NorraRiaDeviceInfo and
 * DeviceEventTopicInfo values, logging a warning and returning null or false when a response has
 * an error. The client addresses devices by NorraRia id, but callers use serial numbers, so the
 * class keeps a serial-number-to-id map in instance state. Only folder listing and adding a device
 * fill the map. Fetching, removing or renaming by serial number reads it and never asks the server
 * for a missing id. So one of those two calls must come first for the same serial number, or the
 * later call fails.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NorraRia;
using NorraRia.Inventory.Devices;
using Axis.Core;
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Applications.NorraRiaAgent.Configuration;
using Common.Extensions;


namespace CameraCompanion.NorraRia.Devices.Private
{
    [SingleInstance]
    internal class DevicesService : IDevicesService
    {
        private readonly IDevicesClient deviceClient;
        private readonly INorraRiaDeviceAddressService norraRiaDeviceAddressService;
        /// <summary>
        /// Keyed by serial number, valued by NorraRia device id. It is concurrent because several
        /// removals can run at once, as when NorraRiaDeviceRemover awaits them through
        /// Task.WhenAll.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> deviceIdBySerialNumber = new ConcurrentDictionary<string, string>();

        public DevicesService(IDevicesClient deviceClient, INorraRiaDeviceAddressService norraRiaDeviceAddressService)
        {
            this.deviceClient = deviceClient;
            this.norraRiaDeviceAddressService = norraRiaDeviceAddressService;
        }

        /// <summary>
        /// Unlike GetDevicesAsync, this listing does not record device ids, so devices seen only
        /// here still cannot be fetched, renamed or removed by serial number.
        /// </summary>
        public async Task<IReadOnlyList<NorraRiaDeviceInfo>> GetAllDevicesAsync(CancellationToken ct)
        {
            var response = await deviceClient.GetAllDevicesAsync(ct);
            if (response.HasError)
            {
                Log.Warn("Could not get devices: {0}:{1}", response.Status, response.ErrorInfo);
                return null;
            }

            return Convert(response.Data);
        }

        public async Task<IReadOnlyList<NorraRiaDeviceInfo>> GetDevicesAsync(string folderId, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(folderId);

            var response = await deviceClient.GetDevicesFromFolderAsync(folderId, ct);
            if (response.HasError)
            {
                Log.Warn("Could not get devices: {0}:{1}", response.Status, response.ErrorInfo);
                return null;
            }

            // Records every listed id so later serial-number calls for these devices can find
            // them.
            foreach (var deviceDto in response.Data)
            {
                AddDeviceId(deviceDto.SerialNumber, deviceDto.Id);
            }

            return Convert(response.Data);
        }

        public async Task<NorraRiaDeviceInfo> GetDeviceAsync(string serialNumber, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);

            // A miss here ends the call with null; there is no fallback request to the server to
            // look the id up.
            var deviceId = GetDeviceId(serialNumber);
            if (deviceId == null)
            {
                Log.Warn($"Device id does not exists for {serialNumber}.");
                return null;
            }

            var response = await deviceClient.GetDeviceAsync(deviceId, ct);
            if (response.HasError)
            {
                Log.Warn($"Failed to get device {deviceId} from NorraRia. Status {response.Status}.");
                return null;
            }

            return Convert(response.Data);
        }

        public async Task<NorraRiaDeviceInfo> AddDeviceAsync(Device device, string name,
            DeploymentAgentInfo deploymentAgentInfo, string folderId, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNull(deploymentAgentInfo);

            // Name and folderId are passed through without checks; the agent is identified by the
            // deployment agent's Identity.
            var response = await deviceClient.AddDeviceAsync(device.SerialNumber, name, deploymentAgentInfo.Identity, folderId, ct);
            if (response.HasError)
            {
                Log.Warn($"Failed to add device {device} to NorraRia. Status {response.Status}.");
                return null;
            }

            // Stores the id the server assigned, so this device can be fetched, renamed or removed
            // by serial number afterwards.
            AddDeviceId(device.SerialNumber, response.Data.Id);

            return Convert(response.Data);
        }

        public async Task<bool> RemoveDeviceAsync(string serialNumber, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);

            var deviceId = GetDeviceId(serialNumber);
            if (deviceId == null)
            {
                Log.Warn($"Device id does not exists for {serialNumber}.");
                return false;
            }

            var response = await deviceClient.RemoveDeviceAsync(deviceId, ct);
            if (response.HasError)
            {
                Log.Warn($"Failed to remove device {deviceId} from NorraRia. Status {response.Status}.");
                return false;
            }

            // The map entry is dropped only after the server confirms removal. On a failed request
            // the entry stays, so a later retry can still find the id.
            RemoveDeviceId(serialNumber);

            return !response.HasError;
        }

        public async Task<bool> RenameDeviceAsync(string serialNumber, string newName, string folderId, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);
            Parameter.RequiresNotNull(newName);

            var deviceId = GetDeviceId(serialNumber);
            if (deviceId == null)
            {
                Log.Warn($"Device id does not exist for {serialNumber}.");
                return false;
            }

            // The client takes the token before the new name, and the folder id is sent along with
            // the rename.
            var response = await deviceClient.UpdateDeviceAsync(deviceId, folderId, ct, newName);
            if (response.HasError)
            {
                Log.Warn($"Failed to rename device {deviceId} in NorraRia. Status {response.Status}.");
                return false;
            }

            return !response.HasError;
        }

        /// <summary>
        /// Takes the device id directly, so the event topic methods neither read nor change the
        /// serial-number map.
        /// </summary>
        public async Task<IReadOnlyList<DeviceEventTopicInfo>> GetDeviceEventTopicsAsync(string deviceId, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(deviceId);

            var response = await deviceClient.GetDeviceEventTopicsAsync(deviceId, ct);

            if (response.HasError)
            {
                Log.Warn($"Could not get events from device with id: {deviceId}." +
                    $" Status Code: {response.Status}. Error Info: {response.ErrorInfo}");
                return null;
            }

            return ConvertEventDtoToDeviceEventInfo(response.Data);
        }

        public async Task<bool> AddDeviceEventTopicAsync(string deviceId, string eventTopic, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(deviceId);
            Parameter.RequiresNotNullOrWhiteSpace(eventTopic);

            var response = await deviceClient.AddDeviceEventTopicAsync(deviceId, eventTopic, ct);
            if (response.HasError)
            {
                Log.Warn($"Could not add topic: {eventTopic} to device: {deviceId}. Error: {response.ErrorInfo}");
                return false;
            }

            // True means only that the client reported no error for the request.
            return true;
        }

        public async Task<bool> RemoveDeviceEventTopicAsync(string deviceId, string topicId, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(deviceId);
            Parameter.RequiresNotNullOrWhiteSpace(topicId);

            var response = await deviceClient.RemoveDeviceEventTopicAsync(deviceId, topicId, ct);
            if (response.HasError)
            {
                Log.Warn($"Could not remove topic with id {topicId} from device with id {deviceId}." +
                         $" Error: {response.ErrorInfo}.");
                return false;
            }

            return true;
        }



        private void AddDeviceId(string serialNumber, string id)
        {
            // Only GetDevicesAsync and AddDeviceAsync call this, so they are the only ways an id
            // enters the map.
            deviceIdBySerialNumber.AddOrUpdate(serialNumber, id);
        }

        private void RemoveDeviceId(string serialNumber)
        {
            // The removed value is discarded; a serial number that was never stored is ignored.
            deviceIdBySerialNumber.TryRemove(serialNumber, out _);
        }

        private string GetDeviceId(string serialNumber)
        {
            // TryGetValue leaves deviceId at the string default, null, when the serial number is
            // unknown; callers test for that null.
            deviceIdBySerialNumber.TryGetValue(serialNumber, out var deviceId);

            return deviceId;
        }

        private IReadOnlyList<NorraRiaDeviceInfo> Convert(IEnumerable<DeviceDto> devices)
        {
            // Method group Select(Convert) binds to the single-DTO overload below, so each device
            // triggers its own address lookup.
            return devices.Select(Convert)
                .ToReadOnlyList();
        }

        private NorraRiaDeviceInfo Convert(DeviceDto device)
        {
            // The agent id comes from the nested AgentId object, and the connect address comes
            // from the address service keyed by device id.
            return new NorraRiaDeviceInfo(device.Id, device.SerialNumber, device.AgentId.Id, device.Name,
                GetConnectAddress(device.Id));
        }

        private string GetConnectAddress(string deviceId)
        {
            return norraRiaDeviceAddressService.GetDeviceAddress(deviceId);
        }

        /// <summary>
        /// Each topic keeps its server-side topic id, which RemoveDeviceEventTopicAsync later needs
        /// to remove it.
        /// </summary>
        private static IReadOnlyList<DeviceEventTopicInfo> ConvertEventDtoToDeviceEventInfo(IReadOnlyList<DeviceTopicsResponseDto> dtos)
        {
            return dtos.Select(d => new DeviceEventTopicInfo(d.TopicId, d.Topic)).ToReadOnlyList();
        }
    }
}
