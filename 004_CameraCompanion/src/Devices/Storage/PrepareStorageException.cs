/*
 * Exception for failures while preparing storage; an interpolated message is rendered with the
 * invariant culture.
 */
using System;
using System.Globalization;

namespace CameraCompanion.Devices.Storage;

[Serializable]
public class PrepareStorageException : Exception
{
    /// <summary>
    /// A null message gives the base exception a null message.
    /// </summary>
    public PrepareStorageException(FormattableString message = null, Exception innerException = null)
        : base(message?.ToString(CultureInfo.InvariantCulture), innerException)
    {
    }
}
