/*
 * Wraps certificate calls to a single VapixDevice: generating a certificate for a serial number,
 * reading and setting certificate status, listing certificates, applying a SecurityModePolicies
 * value as group policy, and a certificate-based delete. Every method is async and takes a
 * CancellationToken.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix;
using Axis.Vapix.DeviceService;

namespace CameraCompanion.SecurityMode;

public interface IDeviceCertificateClient
{
    Task<CreateCertificateResponse> GenerateCertificateAsync(VapixDevice vapixDevice, string serialNumber, CancellationToken ct);
    Task SetCertificateStatusAsync(VapixDevice vapixDevice, CertificateStatus certificateStatus, CancellationToken ct);

    Task DeleteObbeViaCertificateAsync(VapixDevice vapixDevice, CancellationToken ct);

    Task SetGroupPolicyAsync(VapixDevice vapixDevice, SecurityModePolicies securityModePolicies, CancellationToken ct);
    Task<IList<Certificate>> GetCertificatesAsync(VapixDevice vapixDevice, CancellationToken ct);
    Task<IList<CertificateStatus>> GetCertificatesStatusAsync(VapixDevice vapixDevice, CancellationToken ct);
}
