/*
 * Keeps the persisted list of a site's trusted certificates in a setting. It merges new entries by
 * serial number, returns them as CertificateInfo and removes them by serial number. Every
 * read-modify-write of the setting runs under one lock, and the class is registered as a single
 * instance, so concurrent callers in the process do not lose each other's updates. Certificates
 * added by serial number are first looked up in the trusted device cache.
 */
using System.Linq;
using System.Reactive.Linq;
using Common.Settings;
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using CameraCompanion.Settings;
using CameraCompanion.Settings.Models;
using Autofac;
using CameraCompanion.Sites.InternetSites;
using System.Collections.Generic;

namespace CameraCompanion.SecurityMode.Private
{
    [SingleInstance]
    internal class CertificateListSettingsService : ICertificateListSettingsService
    {
        private readonly ICertificateListSetting certificateListSetting;
        private readonly ITrustedDeviceCertificateCache trustedDeviceCertificateCache;
        private readonly object syncObject = new object();

        public CertificateListSettingsService(
            ICertificateListSetting certificateListSetting,
            ITrustedDeviceCertificateCache trustedDeviceCertificateCache)
        {
            this.certificateListSetting = certificateListSetting;
            this.trustedDeviceCertificateCache = trustedDeviceCertificateCache;
        }

        public IReadOnlyList<CertificateInfo> Synchronize(InternetSite internetSite)
        {
            Parameter.RequiresNotNull(internetSite, nameof(internetSite));
            AddOrUpdate(internetSite.Certificates.ToList());
            return GetCertificates();
        }

        public void AddOrUpdate(IReadOnlyList<CertificateInfo> certificates)
        {
            Parameter.RequiresNotNull(certificates, nameof(certificates));

            lock (syncObject)
            {
                // Union keeps the first sequence's item for each serial number, so incoming
                // certificates replace stored ones: stored {A:t1, B:t2} plus incoming {A:t3} gives
                // {A:t3, B:t2}. Duplicates within the incoming list also collapse to the first
                // one.
                var newList = certificates.Select(c => new CertificateInfoSerializable(c.SerialNumber, c.Thumbprint))
                    .Union(certificateListSetting.Value.List, new SerialNumberEqualityComparer())
                    .ToList();
                certificateListSetting.Value = new SerializableList<CertificateInfoSerializable>(newList);
            }
        }

        public IReadOnlyList<CertificateInfo> GetCertificates()
        {
            lock (syncObject)
            {
                return certificateListSetting.Value.List
                    .Select(n => new CertificateInfo(n))
                    .ToList();
            }
        }

        /// <summary>
        /// Serial numbers absent from the device cache are skipped silently; if none are found, the
        /// setting is still rewritten with its unchanged contents.
        /// </summary>
        public void AddTrustedCertificatesToSite(IEnumerable<string> serialNumbers)
        {
            var certInfos = new List<CertificateInfo>();
            foreach (var sn in serialNumbers)
            {
                if (trustedDeviceCertificateCache.TryGetCertificate(sn, out var certInfo))
                {
                    certInfos.Add(certInfo);
                }
            }

            AddOrUpdate(certInfos);
        }

        public void RemoveTrustedCertificateFromSite(string serialNumber)
        {
            lock (syncObject)
            {
                // Plain string inequality is ordinal and case-sensitive, and every stored entry
                // with that serial number is dropped; an unknown serial leaves the list unchanged.
                var newList = certificateListSetting.Value.List
                    .Where(cert => cert.SerialNumber != serialNumber);                
                certificateListSetting.Value = new SerializableList<CertificateInfoSerializable>(newList);
            }
        }

        /// <summary>
        /// Compares only serial numbers, case-sensitively, so thumbprints play no part in deciding
        /// which entry counts as a duplicate.
        /// </summary>
        private class SerialNumberEqualityComparer : IEqualityComparer<CertificateInfoSerializable>
        {
            public bool Equals(CertificateInfoSerializable x, CertificateInfoSerializable y)
            {
                Parameter.RequiresNotNull(x, nameof(x));
                Parameter.RequiresNotNull(y, nameof(y));
                return x.SerialNumber.Equals(y.SerialNumber);
            }

            public int GetHashCode(CertificateInfoSerializable certificateInfo)
            {
                Parameter.RequiresNotNull(certificateInfo, nameof(certificateInfo));
                return certificateInfo.SerialNumber.GetHashCode();
            }
        }
    }
}
