/*
 * Search info pairing the root-device search target with DeviceType.Nas; both values are set once
 * and never change.
 */
namespace CameraCompanion.Devices.Discovery.Private.SimpleServiceDiscovery
{
    internal class SsdpNasSearchInfo : ISsdpSearchInfo
    {
        public SsdpNasSearchInfo()
        {
            Service = "upnp:rootdevice";
            ValidDeviceType = DeviceType.Nas;
        }

        public string Service { get; }

        public DeviceType ValidDeviceType { get; }
    }
}
