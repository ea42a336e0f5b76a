/*
 * Declares the device operations on NorraRia used by the rest of the program: listing devices in
 * total or by folder, fetching, adding, removing and renaming a device, and managing a device's
 * event topics.
 */
using Axis.Core.DependencyInjection;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Applications.NorraRiaAgent.Configuration;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.NorraRia.Devices
{
    public interface IDevicesService
    {
        /// <summary>
        /// Device lookup, removal and rename are keyed by serial number, while the event topic
        /// methods further down take the NorraRia device id directly.
        /// </summary>
        Task<IReadOnlyList<NorraRiaDeviceInfo>> GetAllDevicesAsync(CancellationToken ct);
        Task<IReadOnlyList<NorraRiaDeviceInfo>> GetDevicesAsync(string folderId, CancellationToken ct);
        Task<NorraRiaDeviceInfo> GetDeviceAsync(string serialNumber, CancellationToken ct);
        /// <summary>
        /// Failures are reported through the return value, which in the implementation shown is
        /// null for lookups and adds and false for the bool methods.
        /// </summary>
        Task<NorraRiaDeviceInfo> AddDeviceAsync(Device device, string name, DeploymentAgentInfo deploymentAgentInfo, string folderId, CancellationToken ct);
        Task<bool> RemoveDeviceAsync(string serialNumber, CancellationToken ct);
        Task<bool> RenameDeviceAsync(string serialNumber, string newName, string folderId, CancellationToken ct);
        Task<bool> AddDeviceEventTopicAsync(string deviceId, string eventTopic, CancellationToken ct);
        Task<IReadOnlyList<DeviceEventTopicInfo>> GetDeviceEventTopicsAsync(string deviceId, CancellationToken ct);
        Task<bool> RemoveDeviceEventTopicAsync(string deviceId, string topicId, CancellationToken ct);
    }
}
