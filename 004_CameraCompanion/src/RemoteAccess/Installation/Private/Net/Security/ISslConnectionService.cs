/*
 * Declares an internal SSL step taking a stream wrapper, device serial number and application
 * certificate, returning the wrapper to use afterwards; it has no cancellation token.
 */
namespace CameraCompanion.RemoteAccess.Installation.Private.Net.Security
{
    using System.Security.Cryptography.X509Certificates;
    using System.Threading.Tasks;

    using Devices;

    internal interface ISslConnectionService
    {
        Task<IStreamWrapper> TurnOnSslConnectionAsync(
            IStreamWrapper stream,
            DeviceSerialNumber deviceSerialNumber,
            X509Certificate2 applicationCertificate);
    }
}
