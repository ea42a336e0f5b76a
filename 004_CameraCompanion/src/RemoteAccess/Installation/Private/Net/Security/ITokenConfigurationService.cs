/*
 * Declares an internal cancellable step that configures a token over a stream wrapper, given the
 * camera serial number and a client X.509 certificate.
 */
namespace CameraCompanion.RemoteAccess.Installation.Private.Net.Security
{
    using System.Security.Cryptography.X509Certificates;
    using System.Threading;
    using System.Threading.Tasks;

    using Devices;

    internal interface ITokenConfigurationService
    {
        Task ConfigureAsync(
            DeviceSerialNumber cameraSerial,
            IStreamWrapper stream,
            X509Certificate2 clientCertificate,
            CancellationToken ct);
    }
}
