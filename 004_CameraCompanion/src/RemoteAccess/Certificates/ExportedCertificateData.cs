/*
 * Holds certificates in string form: one application certificate and a string-to-string map of
 * device certificates. Both are checked for null, and their setters are private.
 */
using Axis.Core.Contracts;
using System.Collections.Generic;

namespace CameraCompanion.RemoteAccess.Certificates
{
	public class ExportedCertificateData
	{
		public ExportedCertificateData(string applicationCertificate, IDictionary<string, string> deviceCertificates)
		{
			Parameter.RequiresNotNull(applicationCertificate);
			Parameter.RequiresNotNull(deviceCertificates);
			ApplicationCertificate = applicationCertificate;
			DeviceCertificates = deviceCertificates;
		}

		public string ApplicationCertificate { get; private set; }

		public IDictionary<string, string> DeviceCertificates { get; private set; }
	}
}
