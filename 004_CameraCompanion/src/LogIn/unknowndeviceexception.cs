/*
 * Serializable exception with an optional message and inner cause, both defaulting to null.
 */
using System;

namespace CameraCompanion.LogIn
{
	[Serializable]
	public class UnknownDeviceException : Exception
	{
		public UnknownDeviceException(string message = null, Exception innerException = null)
			: base(message, innerException)
		{
		}
	}
}
