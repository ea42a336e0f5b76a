/*
 * Checks that the device supplying recorded video for a camera can be reached. A camera that is
 * its own provider passes without any connection check. Otherwise the provider's connection status
 * must be Ok, or the result carries a RecordedVideoProviderError. The work is synchronous, so each
 * result is returned as an already completed task tagged with Priority.RecordedVideoProvider.
 */
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.ErrorStatus;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Recordings.RecordedVideoProvider;

namespace CameraCompanion.Configuration.Validators.Private.Plugins
{
    internal sealed class RecordedVideoProviderValidator : IConfigurationValidatorPlugin
    {
        private readonly IRecordedVideoProviderService recordedVideoProviderService;
        private readonly IConnectionStatusService connectionStatusService;

        public RecordedVideoProviderValidator(IRecordedVideoProviderService recordedVideoProviderService, IConnectionStatusService connectionStatusService)
        {
            this.recordedVideoProviderService = recordedVideoProviderService;
            this.connectionStatusService = connectionStatusService;
        }

        public Task<ValidationResult> ValidateAsync(Camera camera)
        {
            // The provider is identified by a serial number, which can be another device's.
            string recordedVideoProvider = recordedVideoProviderService.Get(camera.SerialNumber);

            // When the provider is the camera itself, the connection check is skipped; a null
            // provider does not equal the serial number and goes on to the status check.
            if (camera.SerialNumber.Equals(recordedVideoProvider))
            {
                return Task.FromResult(new ValidationResult(Priority.RecordedVideoProvider));
            }
            
            // Any status other than Ok (connected) fails the check, not only a disconnected one.
            if (connectionStatusService.GetStatus(recordedVideoProvider) != ConnectionStatus.Ok)
            {
                return Task.FromResult(new ValidationResult(Priority.RecordedVideoProvider, new RecordedVideoProviderError(camera)));
            }

            return Task.FromResult(new ValidationResult(Priority.RecordedVideoProvider));
        }
    }
}
