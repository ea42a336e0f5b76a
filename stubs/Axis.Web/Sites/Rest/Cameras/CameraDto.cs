// Stand-in for the maker's Axis.Web site web-service library: a camera of a cloud site with the
// addresses it can be reached at, as the site service sends it.
namespace Axis.Web.Sites.Rest.Cameras
{
    using System.Collections.Generic;

    public class CameraDto
    {
        public string SerialNumber { get; set; }

        public string Name { get; set; }

        public uint VideoSourceIndex { get; set; }

        public string ManualAddress { get; set; }

        public uint ManualPort { get; set; }

        public uint HttpsPort { get; set; }

        public bool HttpsConfigured { get; set; }

        public string HostName { get; set; }

        public string LocalAddress { get; set; }

        public uint? LocalPort { get; set; }

        public string ExternalAddress { get; set; }

        public uint? ExternalPort { get; set; }

        public List<CameraLinkDto> Links { get; set; } = new List<CameraLinkDto>();
    }
}
