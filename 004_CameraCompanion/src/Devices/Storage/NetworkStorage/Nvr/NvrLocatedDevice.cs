/*
 * Immutable pair of an interface type and a MAC address; the constructor rejects null or
 * whitespace for both, and the values are read-only afterwards.
 */
using Axis.Core.DependencyInjection;
using Axis.Core.Contracts;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr
{
    public class NvrLocatedDevice
    {
        public NvrLocatedDevice(string interfaceType, string macAddress)
        {
            Parameter.RequiresNotNullOrWhiteSpace(interfaceType, nameof(interfaceType));
            Parameter.RequiresNotNullOrWhiteSpace(macAddress, nameof(macAddress));

            InterfaceType = interfaceType;
            MacAddress = macAddress;
        }

        public string InterfaceType { get; }

        public string MacAddress { get; }
    }
}
