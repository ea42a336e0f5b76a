// Stand-in for the maker's Axis.Vapix device-service (certificate) API: a certificate installed on a
// device, by id, with its DER bytes.
namespace Axis.Vapix.DeviceService
{
    public class Certificate
    {
        public Certificate(string certificateId, BinaryData certificate)
        {
            CertificateIdField = certificateId;
            Certificate1Field = certificate;
        }

        public string CertificateIdField { get; }

        public BinaryData Certificate1Field { get; }
    }
}
