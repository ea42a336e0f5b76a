namespace CameraCompanion.SetupWizard.InstallCameras.Private;

/// <summary>
/// Returns a numeric location id.
/// </summary>
internal interface ILocationService
{
    /// <summary>
    /// Return the location id.
    /// </summary>
    int GetCurrentLocation();
}
