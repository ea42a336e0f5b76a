/*
 * Removes the trusted certificate stored for a camera's serial number from the site settings, as
 * one step of camera removal. ShouldExecuteAsync allows the step only when the camera service
 * lists at most one camera for the camera's Id. ExecuteAsync does its work synchronously and
 * returns an already completed task holding true.
 */
namespace CameraCompanion.Configuration.Private.Cameras.Private.RemoveCameras
{
    using System.Threading.Tasks;
    using System.Threading;
    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using CameraCompanion.Cameras;
    using CameraCompanion.Configuration.Operations.RemoveCameras;
    using CameraCompanion.SecurityMode;

    /// <summary>
    /// A remover class that removes certificates per camera.
    /// </summary>
    internal class CertificateRemover : IRemoveCameraOperation
    {
        private readonly ICertificateListSettingsService certificateListSettingsService;

        private readonly ICameraService cameraService;

        /// <summary>
        /// Initializes a new instance of the <see cref="CertificateRemover"/> class.
        /// </summary>
        /// <param name="certificateListSettingsService">The certificate list settings service.</param>
        /// <param name="cameraService">The camera service.</param>
        public CertificateRemover(
            ICertificateListSettingsService certificateListSettingsService,
            ICameraService cameraService)
        {
            this.certificateListSettingsService = certificateListSettingsService;
            this.cameraService = cameraService;
        }

        /// <inheritdoc />
        public OperationOrder OperationOrder => OperationOrder.RemoveCertificates;

        /// <inheritdoc />
        public Task<bool> ShouldExecuteAsync(Camera camera, RemoveCameraOptions options)
        {
            // A count of 0 or 1 gives true. A count of 2 or more gives false, so the certificate
            // stays while other cameras are listed for that id.
            return Task.FromResult(this.cameraService.GetCamerasForDevice(camera.Id).Count <= 1);
        }

        /// <inheritdoc />
        public Task<bool> ExecuteAsync(Camera camera, RemoveCameraOptions options, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));

            Log.Info($"Removing certificate for device {camera.SerialNumber}");

            // The certificate is found by the camera's serial number. Because the call is
            // synchronous, the task returned below is already complete.
            this.certificateListSettingsService.RemoveTrustedCertificateFromSite(camera.SerialNumber);
            return Task.FromResult(true);
        }
    }
}
