/*
 * Bundles an application certificate, a concurrent map of device certificates keyed by serial
 * number, and an optional version number.
 */
using System.Collections.Concurrent;
using CameraCompanion.Devices;
using Axis.Core.Contracts;
using Axis.RemoteAccess.Connection;
using System.Security.Cryptography.X509Certificates;

namespace CameraCompanion.RemoteAccess.Certificates
{
	public class CertificateData
	{
		public CertificateData(
			X509Certificate2 applicationCertificate,
			ConcurrentDictionary<DeviceSerialNumber, DeviceCertificate> deviceCertificates,
			long? version
		)
		{
			// Only the device map is checked for null; the application certificate and the version
			// may be null.
			Parameter.RequiresNotNull(deviceCertificates);
			ApplicationCertificate = applicationCertificate;
			DeviceCertificates = deviceCertificates;
			Version = version;
		}

		public long? Version { get; }

		public X509Certificate2 ApplicationCertificate { get; }

		public ConcurrentDictionary<DeviceSerialNumber, DeviceCertificate> DeviceCertificates { get; }
	}
}
