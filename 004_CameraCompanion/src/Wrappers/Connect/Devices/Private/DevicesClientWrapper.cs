/*
 * Adapts the inventory devices client into the program's device API. Each public method checks its
 * arguments, calls IDevicesClient and passes the response to CheckForError; on an error it returns
 * null or false instead of data. Callers name devices by serial number, but the client needs
 * device ids, so a serial-to-id cache fills when AddDeviceAsync or GetDevicesAsync succeeds and
 * loses entries in RemoveDeviceAsync. GetDeviceAsync, RemoveDeviceAsync and RenameDeviceAsync read
 * only that cache, so one of the filling calls must have seen the device first. Returned devices
 * carry an address looked up per device id.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NorraRia.Inventory.Devices;
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using CameraCompanion.NorraRia;
using CameraCompanion.NorraRia.Devices;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Applications.NorraRiaAgent.Configuration;
using CameraCompanion.Wrappers.Connect.Private;
using Common.Extensions;

namespace CameraCompanion.Wrappers.Connect.Devices.Private
{
    using NorraRia = global::NorraRia;

    [SingleInstance]
    internal class DevicesClientWrapper : ConnectClientWrapperBase, IDevicesClientWrapper
    {
        private readonly IDevicesClient deviceClient;

        private readonly INorraRiaDeviceAddressService norraRiaDeviceAddressService;

        // <device serial number, device id>
        private readonly ConcurrentDictionary<string, string> deviceIdBySerialNumber = new ConcurrentDictionary<string, string>();

        public DevicesClientWrapper(IDevicesClient deviceClient,
            INorraRiaDeviceAddressService norraRiaDeviceAddressService)
        {
            this.deviceClient = deviceClient;
            this.norraRiaDeviceAddressService = norraRiaDeviceAddressService;
        }

        /// <summary>
        /// Event topic calls take the device id directly and skip the serial-number cache; true
        /// means CheckForError reported no error.
        /// </summary>
        public async Task<bool> AddDeviceEventTopicAsync(string deviceId, string eventTopic, System.Threading.CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(deviceId);
            Parameter.RequiresNotNullOrWhiteSpace(eventTopic);

            NorraRia.Response response = await deviceClient.AddDeviceEventTopicAsync(deviceId, eventTopic, ct);
            if (CheckForError(response, nameof(AddDeviceEventTopicAsync)))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Name and folderId are passed through unchecked. The returned id is stored under
        /// device.SerialNumber only on success, which makes later lookups by that serial number
        /// work without listing the folder.
        /// </summary>
        public async Task<NorraRiaDeviceInfo> AddDeviceAsync(Device device, string name, DeploymentAgentInfo deploymentAgentInfo, string folderId, System.Threading.CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNull(deploymentAgentInfo);

            NorraRia.Response<DeviceDto> response = await deviceClient.AddDeviceAsync(device.SerialNumber, name, deploymentAgentInfo.Identity, folderId, ct);
            if (CheckForError(response, nameof(AddDeviceAsync)))
            {
                return null;
            }

            AddDeviceId(device.SerialNumber, response.Data.Id);

            return this.Convert(response.Data);
        }

        /// <summary>
        /// Unlike GetDevicesAsync, this listing does not fill the serial-to-id cache, so devices
        /// seen only here stay unknown to the serial-number methods.
        /// </summary>
        public async Task<IReadOnlyList<NorraRiaDeviceInfo>> GetAllDevicesAsync(System.Threading.CancellationToken ct)
        {
            NorraRia.Response<IReadOnlyList<DeviceDto>> response = await deviceClient.GetAllDevicesAsync(ct);
            if (CheckForError(response, nameof(GetAllDevicesAsync)))
            {
                return null;
            }

            return this.Convert(response.Data);
        }

        public async Task<IReadOnlyList<NorraRiaDeviceInfo>> GetDevicesAsync(string folderId, System.Threading.CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(folderId);

            NorraRia.Response<IReadOnlyList<DeviceDto>> response = await deviceClient.GetDevicesFromFolderAsync(folderId, ct);
            if (CheckForError(response, nameof(GetDevicesAsync)))
            {
                return null;
            }

            // Each listed device is cached before conversion, so a folder listing is the way to
            // make GetDeviceAsync, RemoveDeviceAsync and RenameDeviceAsync work for devices not
            // added through this instance.
            foreach (DeviceDto device in response.Data)
            {
                this.AddDeviceId(device.SerialNumber, device.Id);
            }

            return this.Convert(response.Data);
        }

        public async Task<NorraRiaDeviceInfo> GetDeviceAsync(string serialNumber, System.Threading.CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);

            // A null id means no successful add or folder listing has cached this serial number,
            // so the method returns early with a warning and makes no client call.
            string deviceId = this.GetDeviceId(serialNumber);
            if (deviceId == null)
            {
                Log.Warn($"Device id does not exists for {serialNumber}.");
                return null;
            }

            NorraRia.Response<NorraRia.Inventory.Devices.DeviceDto> response = await deviceClient.GetDeviceAsync(deviceId, ct);
            if (CheckForError(response, nameof(GetDeviceAsync)))
            {
                return null;
            }

            return this.Convert(response.Data);
        }

        public async Task<IReadOnlyList<DeviceEventTopicInfo>> GetDeviceEventTopicsAsync(string deviceId, System.Threading.CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(deviceId);

            NorraRia.Response<IReadOnlyList<NorraRia.Inventory.Devices.DeviceTopicsResponseDto>> response = await deviceClient.GetDeviceEventTopicsAsync(deviceId, ct);
            if (CheckForError(response, nameof(GetDeviceEventTopicsAsync)))
            {
                return null;
            }

            // Each DTO becomes a DeviceEventTopicInfo holding its topic id and topic text, in the
            // order received.
            return ConvertEventDtoToDeviceEventInfo(response.Data);           
        }

        public async Task<bool> RemoveDeviceAsync(string serialNumber, System.Threading.CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);

            string deviceId = this.GetDeviceId(serialNumber);
            if (deviceId == null)
            {
                Log.Warn($"Device id does not exists for {serialNumber}.");
                return false;
            }

            NorraRia.Response response = await deviceClient.RemoveDeviceAsync(deviceId, ct);
            if (CheckForError(response, nameof(RemoveDeviceAsync)))
            {
                return false;
            }

            // The mapping is dropped only after the client reports success, so a failed removal
            // keeps the id for a retry.
            this.RemoveDeviceId(serialNumber);

            return !response.HasError;
        }

        public async Task<bool> RemoveDeviceEventTopicAsync(string deviceId, string topicId, System.Threading.CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(deviceId);
            Parameter.RequiresNotNullOrWhiteSpace(topicId);

            NorraRia.Response response = await deviceClient.RemoveDeviceEventTopicAsync(deviceId, topicId, ct);
            if (CheckForError(response, nameof(RemoveDeviceEventTopicAsync)))
            {
                return false;
            }
            return true;
        }

        public async Task<bool> RenameDeviceAsync(string serialNumber, string newName, string folderId, System.Threading.CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);
            Parameter.RequiresNotNull(newName);

            string deviceId = this.GetDeviceId(serialNumber);
            if (deviceId == null)
            {
                Log.Warn($"Device id does not exist for {serialNumber}.");
                return false;
            }

            // The new name goes in the optional newDeviceName argument; folderId is not validated
            // and is passed through as given.
            NorraRia.Response response = await deviceClient.UpdateDeviceAsync(deviceId, folderId, ct, newDeviceName: newName);

            if (CheckForError(response, nameof(RenameDeviceAsync)))
            {
                return false;
            }

            return !response.HasError;
        }


        #region Private methods

        /// <summary>
        /// Called only after a successful client response; it keys the id by serial number in the
        /// thread-safe dictionary that all methods of this instance share.
        /// </summary>
        private void AddDeviceId(string serialNumber, string id)
        {
            deviceIdBySerialNumber.AddOrUpdate(serialNumber, id);
        }

        private void RemoveDeviceId(string serialNumber)
        {
            deviceIdBySerialNumber.TryRemove(serialNumber, out _);
        }

        /// <summary>
        /// TryGetValue leaves id at its default null when the serial number is absent, and the
        /// callers test for that null.
        /// </summary>
        private string GetDeviceId(string serialNumber)
        {
            deviceIdBySerialNumber.TryGetValue(serialNumber, out string id);
            return id;
        }

        private IReadOnlyList<NorraRiaDeviceInfo> Convert(IEnumerable<NorraRia.Inventory.Devices.DeviceDto> devices)
        {
            return devices.Select(Convert).ToReadOnlyList();
        }

        /// <summary>
        /// Each conversion also asks the address service for the device's address by id, so a
        /// listing of N devices makes N address lookups; AgentId is dereferenced, so the DTO must
        /// carry one.
        /// </summary>
        private NorraRiaDeviceInfo Convert(NorraRia.Inventory.Devices.DeviceDto device)
        {
            return new NorraRiaDeviceInfo(device.Id, device.SerialNumber, device.AgentId.Id, device.Name, this.GetConnectAddress(device.Id));
        }

        private string GetConnectAddress(string deviceId)
        {
            return norraRiaDeviceAddressService.GetDeviceAddress(deviceId);
        }

        private static IReadOnlyList<DeviceEventTopicInfo> ConvertEventDtoToDeviceEventInfo(IReadOnlyList<DeviceTopicsResponseDto> dtos)
        {
            return dtos.Select(d => new DeviceEventTopicInfo(d.TopicId, d.Topic)).ToReadOnlyList();
        }

        #endregion
    }
}
