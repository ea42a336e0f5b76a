/*
 * Stores trusted device certificates by serial number, with add-or-update, lookup, listing, and
 * removal that reports whether it succeeded.
 */
using System.Collections.Generic;

namespace CameraCompanion.SecurityMode;

public interface ITrustedDeviceCertificateCache
{
    void AddOrUpdate(CertificateInfo certificateInfo);
    bool TryGetCertificate(string serialNumber, out CertificateInfo certificateInfo);
    IReadOnlyList<CertificateInfo> GetCertificates();
    bool TryRemoveCertificate(string serialNumber);
}
