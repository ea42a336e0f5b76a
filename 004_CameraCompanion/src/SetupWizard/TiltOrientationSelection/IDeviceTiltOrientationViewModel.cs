/*
 * Declares a view model that pairs a tilt orientation device with a camera names text and its
 * orientation, plus an async step to run on load.
 */
using CameraCompanion.Devices.TiltOrientations;
using CameraCompanion.SetupWizard.TiltOrientationSelection.Private;
using System.Threading.Tasks;

namespace CameraCompanion.SetupWizard.TiltOrientationSelection {
    internal interface IDeviceTiltOrientationViewModel {
        TiltOrientationDevice TiltOrientationDevice { get; }
        string CameraNames { get; }
        TiltOrientation TiltOrientation { get; }
        Task OnLoadedAsync();
    }
}
