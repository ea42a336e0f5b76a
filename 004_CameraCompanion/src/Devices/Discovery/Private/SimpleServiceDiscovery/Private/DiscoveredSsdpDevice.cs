/*
 * Immutable record of one SSDP device as DeviceXmlParser builds it: Name comes from friendlyName,
 * Address from presentationURL, UniqueDeviceName from UDN, AddressBase from URLBase, and
 * DeviceDescriptionAddress is the URI the XML was read from. Every constructor argument must pass
 * a not-null requirement, so absent XML elements have to arrive as empty strings rather than null.
 */
namespace CameraCompanion.Devices.Discovery.Private.SimpleServiceDiscovery.Private
{
    using System;
    using Axis.Core.Contracts;

    internal class DiscoveredSsdpDevice
    {
        /// <summary>
        /// The parameter order differs from the property order, and the parser passes model name,
        /// model description and UDN after the URI, so keep both sides in step when adding a field.
        /// </summary>
        public DiscoveredSsdpDevice(string name, string manufacturer, string address, Uri deviceDescriptionAddress, string modelName, string modelDescription, string uniqueDeviceName, string addressBase, string serialNumber, string serviceType)
        {
            Parameter.RequiresNotNull(name);
            Parameter.RequiresNotNull(manufacturer);
            Parameter.RequiresNotNull(address);
            Parameter.RequiresNotNull(deviceDescriptionAddress);
            Parameter.RequiresNotNull(modelName);
            Parameter.RequiresNotNull(modelDescription);
            Parameter.RequiresNotNull(uniqueDeviceName);
            Parameter.RequiresNotNull(addressBase);
            Parameter.RequiresNotNull(serialNumber);
            Parameter.RequiresNotNull(serviceType);
            Name = name;
            Manufacturer = manufacturer;
            Address = address;
            DeviceDescriptionAddress = deviceDescriptionAddress;
            ModelName = modelName;
            ModelDescription = modelDescription;
            UniqueDeviceName = uniqueDeviceName;
            AddressBase = addressBase;
            SerialNumber = serialNumber;
            ServiceType = serviceType;
        }

        public string Name { get; }

        public string Manufacturer { get; }

        public string Address { get; }

        public Uri DeviceDescriptionAddress { get; }

        public string AddressBase { get; }

        public string SerialNumber { get; }

        public string ModelName { get; }

        public string ModelDescription { get; }

        public string UniqueDeviceName { get; }

        public string ServiceType { get; }
    }
}
