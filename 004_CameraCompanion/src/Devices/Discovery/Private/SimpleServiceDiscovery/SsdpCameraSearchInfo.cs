/*
 * Search info tying the camera service string to DeviceType.Camera; both values are fixed in the
 * constructor and read-only.
 */
namespace CameraCompanion.Devices.Discovery.Private.SimpleServiceDiscovery
{
    internal class SsdpCameraSearchInfo : ISsdpSearchInfo
    {
        public SsdpCameraSearchInfo()
        {
            Service = "urn:axis-com:service:BasicService:1";
            ValidDeviceType = DeviceType.Camera;
        }

        public string Service { get; }

        public DeviceType ValidDeviceType { get; }
    }
}
