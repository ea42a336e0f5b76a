// Stand-in for the maker's Axis.Web site web-service library: a device certificate as the service sends it.
namespace Axis.Web.Sites.Rest.Certificate
{
    public class CertificateDto
    {
        public string SerialNumber { get; set; }

        public string PublicKey { get; set; }
    }
}
