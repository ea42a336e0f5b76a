/*
 * Keeps the certificate list in settings. It synchronizes the list against an internet site, adds
 * or updates entries, lists them, and adds or removes site-trusted certificates by serial number.
 */
using System.Collections.Generic;
using CameraCompanion.Sites.InternetSites;

namespace CameraCompanion.SecurityMode;

public interface  ICertificateListSettingsService
{
    IReadOnlyList<CertificateInfo> Synchronize(InternetSite internetSite);
    void AddOrUpdate(IReadOnlyList<CertificateInfo> certificates);
    IReadOnlyList<CertificateInfo> GetCertificates();
    void AddTrustedCertificatesToSite(IEnumerable<string> serialNumbers);
    void RemoveTrustedCertificateFromSite(string serialNumber);
}
