/*
 * Maps a geo identifier to the power line frequency of that region.
 */
namespace CameraCompanion.SetupWizard.InstallCameras.Private.CaptureFrequency.Private {
    internal interface IPowerLineFrequency {
        RegionFrequency GetFrequency(int geoId);
    }
}
