// Stand-in for the maker's Axis.Web site web-service library: a link of a camera to another
// device (serial number, kind, free text).
namespace Axis.Web.Sites.Rest.Cameras
{
    public class CameraLinkDto
    {
        public string SerialNumber { get; set; }

        public string LinkType { get; set; }

        public string Info { get; set; }
    }
}
