using System;
using System.Collections.Generic;
using System.Linq;
using Axis.Core.Contracts;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr
{
    /// <summary>
    /// A recorder offered as storage: the devices it stores for, the devices plugged into its
    /// switch and its capabilities. Devices are matched by serial number, which is the MAC address.
    /// </summary>
    public class SelectableNvr
    {
        private readonly IReadOnlyList<NvrListedStorageDevice> devicesOnNvr;
        private readonly IReadOnlyList<DirectlyConnectedDevice> devicesConnectedToSwitch;

        public SelectableNvr(
            Device nvrDevice,
            string name,
            IReadOnlyList<NvrListedStorageDevice> devicesOnNvr,
            IReadOnlyList<DirectlyConnectedDevice> devicesConnectedToSwitch,
            NvrCapabilitiesInfo capabilities)
        {
            Parameter.RequiresNotNull(nvrDevice);
            Parameter.RequiresNotNull(devicesOnNvr);
            Parameter.RequiresNotNull(devicesConnectedToSwitch);
            Parameter.RequiresNotNull(capabilities);

            NvrDevice = nvrDevice;
            Name = name;
            this.devicesOnNvr = devicesOnNvr;
            this.devicesConnectedToSwitch = devicesConnectedToSwitch;
            MaxDevices = capabilities.MaxDevices;
            StorageCapacityInMB = capabilities.StorageCapacityInMB;
            SupportsDiskCgi = capabilities.SupportsDiskCgi;
        }

        public Device NvrDevice { get; }

        public string Name { get; }

        public int MaxDevices { get; }

        public int StorageCapacityInMB { get; }

        public bool SupportsDiskCgi { get; }

        /// <summary>
        /// The recorder's entry for the device, or null when the device is not stored on it.
        /// </summary>
        public NvrListedStorageDevice GetDeviceOnNvr(string serialNumber) =>
            devicesOnNvr.FirstOrDefault(d => string.Equals(d.MacAddress, serialNumber, StringComparison.OrdinalIgnoreCase));

        public bool IsDeviceInstalledOnNvr(string serialNumber) => GetDeviceOnNvr(serialNumber) != null;

        /// <summary>
        /// Whether the recorder can take one more device: it stores fewer than its maximum.
        /// </summary>
        public bool HasFreeSlots => devicesOnNvr.Count < MaxDevices;

        public bool IsDeviceConnectedToSwitch(string serialNumber) =>
            devicesConnectedToSwitch.Any(d => string.Equals(d.Device.SerialNumber, serialNumber, StringComparison.OrdinalIgnoreCase));
    }
}
