// Stand-in for the maker's Axis.Vapix device API: one video source (sensor or view) of a device.
namespace Axis.Vapix
{
    using System.Net;

    public class VapixVideoSource : VapixDevice
    {
        public VapixVideoSource(string address, int port, NetworkCredential credentials, int videoSourceIndex, VapixSecurityMode securityMode, string networkInterfaceId = null, string certificateThumbprint = null)
            : base(address, port, credentials, securityMode, networkInterfaceId, certificateThumbprint)
        {
            VideoSourceIndex = videoSourceIndex;
        }

        public int VideoSourceIndex { get; }
    }
}
