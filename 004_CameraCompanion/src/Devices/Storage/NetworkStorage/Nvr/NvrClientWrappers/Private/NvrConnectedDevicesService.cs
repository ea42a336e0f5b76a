using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Vapix.Nvr.Discovery;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using Common.Extensions;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers.Private
{
    /// <summary>
    /// Service for getting devices connected to an NVR via <see cref="IDiscoveryClient"/>.
    /// </summary>
    internal class NvrConnectedDevicesService : INvrConnectedDevicesService
    {
        /// <summary>
        /// Matched as a case-insensitive prefix of the interface type.
        /// </summary>
        private const string ConnectedToSwitch = "SWITCH";
        private readonly IDiscoveryClient discoveryClient;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;
        // Need to keep track of device for get discovery call so we don't make multiple calls with same affect.
        private readonly object dictionaryLock = new object();
        /// <summary>
        /// Keyed by device; finished tasks stay in the map until the same device asks again and
        /// replaces them.
        /// </summary>
        private readonly Dictionary<Device, Task<IReadOnlyCollection<NvrLocatedDevice>>> ongoingTasks = new Dictionary<Device, Task<IReadOnlyCollection<NvrLocatedDevice>>>();

        /// <summary>
        /// Initializes a new instance of the <see cref="NvrConnectedDevicesService"/> class.
        /// </summary>
        /// <param name="discoveryClient">Discovery client.</param>
        /// <param name="toVapixDeviceConverter">Converter to <see cref="Axis.Vapix.VapixDevice"/>.</param>
        public NvrConnectedDevicesService(
            IDiscoveryClient discoveryClient,
            IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.discoveryClient = discoveryClient;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        /// <summary>
        /// Gets devices connected to an NVR.
        /// </summary>
        /// <param name="device">The corresponding device.</param>
        /// <param name="ct">Cancellation token.</param>
        /// <returns>Collection of <see cref="NvrLocatedDevice"/>.</returns>
        public Task<IReadOnlyCollection<NvrLocatedDevice>> GetConnectedDevicesAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            lock (dictionaryLock)
            {
                // A call still running for the same device is shared, so its cancellation token
                // comes from the first caller, not this one.
                if (ongoingTasks.ContainsKey(device) && !ongoingTasks[device].IsCompleted)
                {
                    return ongoingTasks[device];
                }
                // A completed or faulted earlier task is replaced, so a failure is not cached for
                // later calls.
                ongoingTasks[device] = GetDevicesConnectedToSwitchAsync(device, ct);
                return ongoingTasks[device];
            }
        }

        private async Task<IReadOnlyCollection<NvrLocatedDevice>> GetDevicesConnectedToSwitchAsync(Device device, CancellationToken ct)
        {
            // A null InterfaceType in any result would throw here and fault the shared task.
            return (await GetAllDevicesAsync(device, ct)).Where(d => d.InterfaceType.StartsWith(ConnectedToSwitch, StringComparison.InvariantCultureIgnoreCase)).ToReadOnlyList();
        }

        private async Task<IReadOnlyCollection<NvrLocatedDevice>> GetAllDevicesAsync(Device device, CancellationToken ct)
        {
            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            var devices = await NvrClientCallsWrapper.AwaitNvrRequestAsync(discoveryClient.GetDiscoveredDevicesAsync(vapixDevice, ct));
            return devices.Select(d => new NvrLocatedDevice(d.Name, d.DeviceType, d.Address, d.InterfaceType, d.MacAddress)).ToReadOnlyList();
        }
    }
}
