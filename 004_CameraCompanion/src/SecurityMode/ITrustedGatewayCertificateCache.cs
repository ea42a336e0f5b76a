/*
 * Stores trusted gateway certificates with add-or-update, try-get and try-remove by serial number,
 * and a listing.
 */
using System.Collections.Generic;

namespace CameraCompanion.SecurityMode;
public interface ITrustedGatewayCertificateCache
{
    void AddOrUpdate(CertificateInfo certificateInfo);
    bool TryGetCertificate(string serialNumber, out CertificateInfo certificateInfo);
    IReadOnlyList<CertificateInfo> GetCertificates();
    bool TryRemoveCertificate(string serialNumber);
}
