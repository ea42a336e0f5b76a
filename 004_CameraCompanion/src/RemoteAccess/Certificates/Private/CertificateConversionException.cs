/*
 * Exception for certificate conversion failures. Because it derives from
 * RemoteAccessSetupException, handlers for that type also catch it; the message and inner
 * exception are optional.
 */
using System;
using System.Runtime.Serialization;
using CameraCompanion.RemoteAccess.Private;

namespace CameraCompanion.RemoteAccess.Certificates.Private
{
	[Serializable]
	internal class CertificateConversionException : RemoteAccessSetupException
	{
		public CertificateConversionException(string message = default, Exception innException = default)
			: base(message, innException)
		{
		}
		protected CertificateConversionException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
