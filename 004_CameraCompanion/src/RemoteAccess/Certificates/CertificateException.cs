/*
 * Exception for certificate errors; the message and inner exception are both optional, and the
 * protected constructor supports deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace CameraCompanion.RemoteAccess.Certificates
{
	[Serializable]
	public class CertificateException : Exception
	{
		public CertificateException(string message = default, Exception innerException = default)
			: base(message, innerException)
		{
		}

		protected CertificateException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
