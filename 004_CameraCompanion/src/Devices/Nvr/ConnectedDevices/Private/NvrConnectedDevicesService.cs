/*
 * Lists the devices plugged into an NVR's switch ports, each paired with its port number.
 * GetDevicesAsync asks the API service whether "network-settings" at version 1.9 or later is
 * available on the NVR. If it is, the service reads the network info and takes the remote
 * addresses of each switch-port entry. Otherwise it queries the discovery client and keeps entries
 * whose interface type names a switch port. Both paths give each connected device the NVR's
 * credentials, log the serial numbers found, and return a read-only list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Logging;
using Axis.Vapix.Nvr.Discovery;
using Axis.Vapix.NetworkSettings.Responses;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Api;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers;
using CameraCompanion.Wrappers.Vapix.NetworkSettings;
using Common.Extensions;

namespace CameraCompanion.Devices.Nvr.ConnectedDevices.Private
{
    /// <summary>
    /// Finds the devices directly connected to the switch ports of an NVR,
    /// using the Network Settings API when available and otherwise the Discovery API.
    /// </summary>
    internal class NvrConnectedDevicesService : INvrConnectedDevicesService
    {
        private readonly INetworkSettingsClientWrapper networkSettingsClientWrapper;
        private readonly IDiscoveryClient discoveryClient;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;
        private readonly IDeviceFactory deviceFactory;
        private readonly IApiService apiService;
        /// <summary>
        /// This is the minimum version passed to IsApiAvailableAsync; an NVR reporting an older
        /// network-settings API, or none, takes the discovery path.
        /// </summary>
        private static readonly Version MinNetworkSettingsVersion = new Version(1, 9);
        /// <summary>
        /// Discovery interface types of the form prefix plus port number, for example "SWITCH_3",
        /// are mapped to port 3.
        /// </summary>
        private const string PortNbrPrefix = "SWITCH_";

        public NvrConnectedDevicesService(INetworkSettingsClientWrapper networkSettingsClientWrapper,
            IDiscoveryClient discoveryClient,
            IToVapixDeviceConverter toVapixDeviceConverter,
            IDeviceFactory deviceFactory,
            IApiService apiService)
        {
            this.networkSettingsClientWrapper = networkSettingsClientWrapper;
            this.discoveryClient = discoveryClient;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
            this.deviceFactory = deviceFactory;
            this.apiService = apiService;
        }

        public async Task<IReadOnlyCollection<DirectlyConnectedDevice>> GetDevicesAsync(
            Device device,
            CancellationToken ct)
        {
            if (await apiService.IsApiAvailableAsync(device, "network-settings", ct,
                    MinNetworkSettingsVersion)
                .ConfigureAwait(false))
            {
                Log.Debug($"Using Network Settings API for {device} to discover devices.");
                return (await GetDevicesUsingNetworkSettingsApiAsync(device, ct)
                        .ConfigureAwait(false))
                    .ToReadOnlyList();
            }

            Log.Debug($"Using Discovery API for {device} to discover devices.");
            return (await GetDevicesUsingDiscoveryApiAsync(device, ct)
                    .ConfigureAwait(false))
                .ToReadOnlyList();
        }

        private async Task<IReadOnlyCollection<DirectlyConnectedDevice>> GetDevicesUsingDiscoveryApiAsync(Device device,
            CancellationToken ct)
        {
            // The credentials of the converted VAPIX device, not of the Device argument, are
            // copied onto every connected device found on this path.
            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            var tempConnectedDevices = new List<DirectlyConnectedDevice>();
            var discoveredDevices = await discoveryClient.GetDiscoveredDevicesAsync(vapixDevice, ct).ConfigureAwait(false);
            // The prefix test ignores case, so entries on other interface kinds are dropped before
            // any parsing.
            foreach (var d in discoveredDevices.Where(d =>
                         d.InterfaceType.StartsWith(PortNbrPrefix, StringComparison.InvariantCultureIgnoreCase)))
            {
                // Replace is case-sensitive and removes only an exact upper-case prefix; any entry
                // whose remainder is not an unsigned integer, such as "SWITCH_X", is skipped
                // without a log entry.
                if (uint.TryParse(d.InterfaceType.Replace(PortNbrPrefix, string.Empty), out var portNbr))
                {
                    // Here the device is built straight from the MAC address with the Device
                    // constructor, while the network-settings path goes through the device
                    // factory.
                    var connectedDevice = new Device(d.MacAddress, vapixDevice.Credentials);
                    tempConnectedDevices.Add(new DirectlyConnectedDevice(connectedDevice, portNbr));
                }
            }

            var connected = tempConnectedDevices.ToReadOnlyList();
            Log.Info($"Connected devices on {device}: {string.Join(", ", connected.Select(d => d.Device.SerialNumber))}");
            return connected;
        }

        private async Task<IReadOnlyCollection<DirectlyConnectedDevice>> GetDevicesUsingNetworkSettingsApiAsync(
            Device device,
            CancellationToken ct)
        {
            var info = await networkSettingsClientWrapper.GetNetworkInfoAsync(device, ct).ConfigureAwait(false);
            // Only SwitchPortDeviceDto entries are kept, so other kinds of network device in the
            // info are ignored.
            var ports = info.Devices.OfType<SwitchPortDeviceDto>().Select(s => s.SwitchPort);
            var tempConnectedDevices = new List<DirectlyConnectedDevice>();
            foreach (var port in ports)
            {
                // A port can report several remote addresses, and each one becomes its own entry
                // with the same port number, so one port can appear more than once.
                foreach (var remote in port.RemoteAddresses)
                {
                    // The MAC address is turned into a serial number by removing colons, trimming
                    // and upper-casing, for example "aa:bb:cc:01:02:03" becomes "AABBCC010203".
                    var serial = remote.Replace(":", string.Empty).Trim().ToUpperInvariant();
                    var connectedDevice = deviceFactory.Create(serial, device.Credentials);
                    tempConnectedDevices.Add(new DirectlyConnectedDevice(connectedDevice, (uint)port.PortNumber));
                }
            }

            var connected = tempConnectedDevices.ToReadOnlyList();
            Log.Info($"Connected devices on {device}: {string.Join(", ", connected.Select(d => d.Device.SerialNumber))}");
            return connected;
        }
    }
}
