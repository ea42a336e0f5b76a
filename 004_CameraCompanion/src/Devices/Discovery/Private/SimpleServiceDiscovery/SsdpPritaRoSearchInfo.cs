/*
 * Search info tying its service string to DeviceType.PritaRo; both values are set once in the
 * constructor and are read-only afterwards.
 */
namespace CameraCompanion.Devices.Discovery.Private.SimpleServiceDiscovery
{
    internal class SsdpPritaRoSearchInfo : ISsdpSearchInfo
    {
        public SsdpPritaRoSearchInfo()
        {
            Service = "urn:axis-com:service:BasicNvrService:1";
            ValidDeviceType = DeviceType.PritaRo;
        }

        public string Service { get; }

        public DeviceType ValidDeviceType { get; }
    }
}
