// Stand-in for the maker's Axis.Vapix device-service (certificate) API: whether a device serves
// HTTPS with the certificate of this id.
namespace Axis.Vapix.DeviceService
{
    public class CertificateStatus
    {
        public CertificateStatus(string certificateId, bool active)
        {
            CertificateIdField = certificateId;
            StatusField = active;
        }

        public string CertificateIdField { get; }

        public bool StatusField { get; }
    }
}
