/*
 * Describes the add-cameras wizard step, exposing its next-button label, whether any camera was
 * added, and a settable unloaded flag.
 */
using CameraCompanion.Configuration.Private.Cameras;
using CameraCompanion.SetupWizard;
using Common.Telemetry;

namespace CameraCompanion.Configuration.Private.Cameras.Private.AddCameras
{
    internal interface IAddCamerasWizardControlViewModel : IConfigurationItem, ITrackedItem, IWizardViewModelBase
    {
        bool IsUnloaded { get; set; }

        bool IsAnyCameraSuccessfullyAdded { get; }

        string NextButtonText { get; }
    }
}
