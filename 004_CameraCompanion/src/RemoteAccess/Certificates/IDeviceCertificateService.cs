using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices;

namespace CameraCompanion.RemoteAccess.Certificates
{
    /// <summary>
    /// Keeps the fingerprint of the certificate each device showed on its remote access setup port.
    /// </summary>
    internal interface IDeviceCertificateService
    {
        Task AddDeviceCertificateFingerprintAsync(DeviceSerialNumber deviceSerialNumber, string fingerprint, CancellationToken ct);
    }
}
