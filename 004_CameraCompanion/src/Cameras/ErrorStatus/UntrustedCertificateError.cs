/*
 * Describes a camera whose HTTPS certificate failed trust checks. IsDeviceConfigurable is false,
 * and the status is UntrustedCertificate. CameraErrorService raises it whenever the exception is
 * identified as an HTTPS trust failure.
 */
using Axis.Core.Contracts;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Properties;
using Common.Telemetry;

namespace CameraCompanion.Cameras.ErrorStatus
{
    public class UntrustedCertificateError : ICameraError
    {
        public UntrustedCertificateError(Camera camera)
        {
            Camera = camera;
        }

        public Camera Camera { get; }
        public bool IsDeviceConfigurable => false;
        public ConfigurationStatus ConfigurationStatus => ConfigurationStatus.UntrustedCertificate;
        public string ErrorStatusMessage => Resources.ConfigurationStatus_UntrustedCertificate;

        public string TrackName => "Untrused certificate";
    }
}
