// Stand-in for the maker's Axis.Web site web-service library: a non-camera device (recorder,
// door station) as the site service sends it.
namespace Axis.Web.Sites.Rest.NonCameraDevices
{
    public class NonCameraDeviceDto
    {
        public string SerialNumber { get; set; }

        public string Name { get; set; }

        public string ProductAddress { get; set; }

        public uint HttpPort { get; set; }

        public uint HttpsPort { get; set; }

        public string DeviceType { get; set; }
    }
}
