/*
 * Sets one camera's capture frequency for the location that the location service reports. A
 * VapixException is turned into a CameraInstallException with status CaptureFrequencyError, so the
 * caller sees a categorized installation failure.
 */
namespace CameraCompanion.SetupWizard.InstallCameras.Private {
    using System;
    using System.Threading.Tasks;
    using Axis.Core.Logging;
    using CameraCompanion.SetupWizard.InstallCameras.Private.CaptureFrequency;

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Exception to documentation to allow lots of using since we cant create 200 line files or split into more classes")]
    sealed class CaptureFrequencyInstallation : ICaptureFrequencyInstallation {
        readonly ICaptureFrequencyService captureFrequencyService;
        readonly ILocationService locationService;

        public CaptureFrequencyInstallation(ICaptureFrequencyService captureFrequencyService, ILocationService locationService) {
            this.captureFrequencyService = captureFrequencyService;
            this.locationService = locationService;
        }

        public async Task InstallCaptureFrequencyAsync(InstallCamera camera) {
            // The location is read outside the try block, so a failure here is not turned into a
            // CameraInstallException.
            var location = locationService.GetCurrentLocation();
            Log.Info($"Preparing to set capture frequency for location: {location} on camera {camera}");

            try {
                // Only VapixException is translated; any other exception passes through unchanged.
                await captureFrequencyService.SetCaptureFrequencyAsync(camera.ToDevice(), location);
            } catch (Axis.Vapix.VapixException e) {
                throw new CameraInstallException($"Failed to set up capture frequency.", CameraInstallStatus.CaptureFrequencyError, e);
            }
        }
    }
}
