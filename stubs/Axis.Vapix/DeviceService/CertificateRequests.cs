// Stand-in for the maker's Axis.Vapix device-service (certificate) API: the requests and responses
// of the certificate calls.
namespace Axis.Vapix.DeviceService
{
    using System;
    using System.Collections.Generic;

    public class CreateCertificateRequest
    {
        public CreateCertificateRequest(string certificateId, string subject, DateTime validFrom, DateTime validTo)
        {
            CertificateId = certificateId;
            Subject = subject;
            ValidFrom = validFrom;
            ValidTo = validTo;
        }

        public string CertificateId { get; }

        public string Subject { get; }

        public DateTime ValidFrom { get; }

        public DateTime ValidTo { get; }
    }

    public class CreateCertificateResponse : Certificate
    {
        public CreateCertificateResponse(string certificateId, BinaryData certificate)
            : base(certificateId, certificate)
        {
        }
    }

    public class GetCertificatesResponse
    {
        public GetCertificatesResponse(IList<Certificate> certificates)
        {
            Certificates = certificates;
        }

        public IList<Certificate> Certificates { get; }
    }

    public class GetCertificatesStatusResponse
    {
        public GetCertificatesStatusResponse(IList<CertificateStatus> certificateStatuses)
        {
            CertificateStatuses = certificateStatuses;
        }

        public IList<CertificateStatus> CertificateStatuses { get; }
    }

    public class SetCertificatesStatusRequest
    {
        public SetCertificatesStatusRequest(IList<CertificateStatus> certificateStatuses)
        {
            CertificateStatuses = certificateStatuses;
        }

        public IList<CertificateStatus> CertificateStatuses { get; }
    }

    public class DeleteCertificatesRequest
    {
        public DeleteCertificatesRequest(IEnumerable<string> certificateIds)
        {
            CertificateIds = new List<string>(certificateIds);
        }

        public IList<string> CertificateIds { get; }
    }
}
