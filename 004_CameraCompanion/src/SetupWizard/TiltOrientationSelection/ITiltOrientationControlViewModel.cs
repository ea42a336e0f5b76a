using System.Collections.ObjectModel;
using System.Windows;

namespace CameraCompanion.SetupWizard.TiltOrientationSelection
{
    /// <summary>
    /// Wizard page where the mounting orientation of fisheye devices is chosen.
    /// </summary>
    internal interface ITiltOrientationControlViewModel : IWizardPage
    {
        Visibility ProgressVisibility { get; set; }

        Visibility DeviceListVisibility { get; }

        ObservableCollection<IDeviceTiltOrientationViewModel> Devices { get; }
    }
}
