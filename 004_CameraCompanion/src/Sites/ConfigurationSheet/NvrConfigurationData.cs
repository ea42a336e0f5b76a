/*
 * Immutable record of one Nvr device's state for the configuration sheet: identity, address,
 * firmware, IPv4 and IPv6 settings, capabilities, disk health, port status, installed applications
 * and directly connected devices. The constructor stores each argument in a get-only property and
 * computes nothing.
 */
using System;
using System.Collections.Generic;
using Axis.Core.Contracts;
using Axis.Vapix.Applications;
using Axis.Vapix.Nvr.Poe;
using Axis.Web.FirmwareLegacy;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Ipv6;
using CameraCompanion.Devices.NetworkSettings.NetworkAddress;
using CameraCompanion.Devices.Storage.Disks;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers;

namespace CameraCompanion.Sites.ConfigurationSheet
{
    public class NvrConfigurationData
    {
        public NvrConfigurationData(Device device, string address, string modelFullName, FirmwareVersion firmwareVersion, 
            IEnumerable<DirectlyConnectedDevice> directlyConnectedDevices, Ipv6Status ipv6Status, string ipv6Address, Ipv4Info nvrIpv4Configuration, 
            DateTime? dataRetrievalTimestamp, NvrCapabilitiesInfo capabilities, int numberOfDevices, IEnumerable<CameraApplicationV2> installedApplications, 
            DiskHealthStatus diskHealthStatus, IEnumerable<PortStatus> portStatusList)
        {
            // Only the device is required. All other reference arguments may be null and are
            // stored as given, so readers must check them.
            Parameter.RequiresNotNull(device, "device");
            Device = device;
            Address = address;
            ModelFullName = modelFullName;
            FirmwareVersion = firmwareVersion;
            // The sequence is stored without copying or enumerating it. A lazy query passed in is
            // therefore re-evaluated on each enumeration and reflects later changes to its source.
            DirectlyConnectedDevices = directlyConnectedDevices;
            Ipv6Status = ipv6Status;
            Ipv6Address = ipv6Address;
            NvrIpv4Configuration = nvrIpv4Configuration;
            DataRetrievalTimestamp = dataRetrievalTimestamp;
            Capabilities = capabilities;
            // Stored on its own and never compared with the number of DirectlyConnectedDevices.
            NumberOfDevices = numberOfDevices;
            InstalledApplications = installedApplications;
            DiskHealthStatus = diskHealthStatus;
            PortStatusList = portStatusList;
        }

        public Device Device { get; }
        public string Address { get; }
        public string ModelFullName { get; }
        public FirmwareVersion FirmwareVersion { get; }
        public IEnumerable<DirectlyConnectedDevice> DirectlyConnectedDevices { get; }
        public Ipv6Status Ipv6Status { get; }
        public string Ipv6Address { get; }
        public Ipv4Info NvrIpv4Configuration { get; }
        /// <summary>
        /// Null when no retrieval time was supplied.
        /// </summary>
        public DateTime? DataRetrievalTimestamp { get; }
        public NvrCapabilitiesInfo Capabilities { get; }
        public int NumberOfDevices { get; }
        public IEnumerable<CameraApplicationV2> InstalledApplications { get; }
        public DiskHealthStatus DiskHealthStatus { get; }
        public IEnumerable<PortStatus> PortStatusList { get; }
    }
}
