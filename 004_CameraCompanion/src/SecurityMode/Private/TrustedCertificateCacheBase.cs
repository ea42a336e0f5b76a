/*
 * Shared in-memory store of CertificateInfo keyed by serial number, made thread-safe by a
 * ConcurrentDictionary. The device and gateway caches inherit it unchanged, each as its own single
 * instance, so their contents stay separate.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using Axis.Core.Contracts;
using Common.Extensions;

namespace CameraCompanion.SecurityMode.Private
{
    internal abstract class TrustedCertificateCacheBase
    {
        private readonly ConcurrentDictionary<string, CertificateInfo> certificateInfoBySerialNumber = new ConcurrentDictionary<string, CertificateInfo>();

        public void AddOrUpdate(CertificateInfo certificateInfo)
        {
            Parameter.RequiresNotNull(certificateInfo, nameof(certificateInfo));

            certificateInfoBySerialNumber.AddOrUpdate(
                certificateInfo.SerialNumber,
                certificateInfo);
        }

        public bool TryGetCertificate(string serialNumber, out CertificateInfo certificateInfo)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber, nameof(serialNumber));

            return certificateInfoBySerialNumber.TryGetValue(serialNumber, out certificateInfo);
        }

        /// <summary>
        /// Values returns a snapshot of the dictionary, so the list does not change if the cache is
        /// modified afterwards.
        /// </summary>
        public IReadOnlyList<CertificateInfo> GetCertificates()
        {
            return certificateInfoBySerialNumber.Values.ToReadOnlyList();
        }

        /// <summary>
        /// Returns false when no entry has that serial number.
        /// </summary>
        public bool TryRemoveCertificate(string serialNumber)
        {
            return certificateInfoBySerialNumber.TryRemove(serialNumber, out _);
        }
    }
}
