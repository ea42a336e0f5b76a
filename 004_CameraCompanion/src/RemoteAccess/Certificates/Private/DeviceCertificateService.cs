using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.DependencyInjection;
using CameraCompanion.Devices;

namespace CameraCompanion.RemoteAccess.Certificates.Private
{
    /// <summary>
    /// The fingerprints seen during setup, one per device; a later setup replaces the earlier one.
    /// A device that showed no certificate cannot be stored.
    /// </summary>
    [SingleInstance]
    internal class DeviceCertificateService : IDeviceCertificateService
    {
        private readonly ConcurrentDictionary<DeviceSerialNumber, string> fingerprints = new ConcurrentDictionary<DeviceSerialNumber, string>();

        public Task AddDeviceCertificateFingerprintAsync(DeviceSerialNumber deviceSerialNumber, string fingerprint, CancellationToken ct)
        {
            if (string.IsNullOrEmpty(fingerprint))
            {
                throw new CertificateException("The device showed no certificate.");
            }

            fingerprints[deviceSerialNumber] = fingerprint;
            return Task.CompletedTask;
        }
    }
}
