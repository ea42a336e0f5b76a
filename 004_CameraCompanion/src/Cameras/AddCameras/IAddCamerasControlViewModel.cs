/*
 * Gives the view of the add-cameras wizard page its camera list, its search and troubleshooting
 * commands, and WPF visibility values for progress and the static-interface warning. It also takes
 * part in the wizard and in help.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using CameraCompanion.SetupWizard;
using Common.Help;

namespace CameraCompanion.Cameras.AddCameras
{
    internal interface IAddCamerasControlViewModel : IWizardPage, IHelpSource
    {
        ICameraCollection Cameras { get; }
        ICommand ShowTroubleshootingCommand { get; }
        ICommand SearchCamerasCommand { get; }
        string Description { get; }
        bool CanRefresh { get; }
        Visibility ProgressVisibility { get; }
        Visibility StaticInterfaceWarningVisibility { get; }
    }
}
