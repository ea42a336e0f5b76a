using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.NorraRia.Devices;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Applications.NorraRiaAgent.Configuration;
using Common;

namespace CameraCompanion.Wrappers.Connect.Devices
{
    public interface IDevicesClientWrapper
    {
        /// <summary>
        /// Get all devices
        /// </summary>
        Task<IReadOnlyList<NorraRiaDeviceInfo>> GetAllDevicesAsync(CancellationToken ct);

        /// <summary>
        /// Get devices based on folder id
        /// </summary>
        Task<IReadOnlyList<NorraRiaDeviceInfo>> GetDevicesAsync(string folderId, CancellationToken ct);

        /// <summary>
        /// Get device by serialNumber
        /// </summary>

        Task<NorraRiaDeviceInfo> GetDeviceAsync(string serialNumber, CancellationToken ct);

        /// <summary>
        /// Sends an add device request to backend
        /// </summary>
        Task<NorraRiaDeviceInfo> AddDeviceAsync(
            Device device,
            string name,
            DeploymentAgentInfo deploymentAgentInfo,
            string folderId,
            CancellationToken ct);

        /// <summary>
        /// Sends a remove devices request to the backend
        /// </summary>
        Task<bool> RemoveDeviceAsync(
            string serialNumber,
            CancellationToken ct);

        /// <summary>
        /// Send rename device request to the backend
        /// </summary>
        Task<bool> RenameDeviceAsync(
            string serialNumber,
            string newName,
            string folderId,
            CancellationToken ct);

        /// <summary>
        /// Registers an event topic on a device; the result reports whether the backend accepted
        /// it.
        /// </summary>
        Task<bool> AddDeviceEventTopicAsync(
            string deviceId,
            string eventTopic,
            CancellationToken ct);

        Task<IReadOnlyList<DeviceEventTopicInfo>> GetDeviceEventTopicsAsync(
            string deviceId,
            CancellationToken ct);

        /// <summary>
        /// Removes an event topic by its id, as listed by GetDeviceEventTopicsAsync.
        /// </summary>
        Task<bool> RemoveDeviceEventTopicAsync(
            string deviceId,
            string topicId,
            CancellationToken ct);
    }
}
