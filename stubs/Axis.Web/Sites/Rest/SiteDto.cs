// Stand-in for the maker's Axis.Web site web-service library: one cloud site with its devices and
// certificates, as the site service sends and takes it.
namespace Axis.Web.Sites.Rest
{
    using System;
    using System.Collections.Generic;
    using Axis.Web.Sites.Rest.Cameras;
    using Axis.Web.Sites.Rest.Certificate;
    using Axis.Web.Sites.Rest.NonCameraDevices;

    public class SiteDto
    {
        public string Id { get; set; }

        public long Version { get; set; }

        public string Name { get; set; }

        public DateTime CreatedDate { get; set; }

        public List<CameraDto> Cameras { get; set; } = new List<CameraDto>();

        public List<NonCameraDeviceDto> NonCameraDevices { get; set; } = new List<NonCameraDeviceDto>();

        public List<CertificateDto> Certificates { get; set; } = new List<CertificateDto>();
    }
}
