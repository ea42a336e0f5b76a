/*
 * Exposes a camera's configuration status and its text, commands to open storage settings and to
 * repair configuration errors, and a progress view model.
 */
using System.Windows.Input;
using CameraCompanion.Configuration.ConfigurationTasks;
using Axis.UI.Mvvm;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Status
{
    internal interface IStatusViewModel : IViewModelBase
    {
        ConfigurationStatus Status { get; }

        string CameraStatusText { get; }

        ICommand OpenStorageDialogCommand { get; }

        ICommand RepairConfigurationErrorCommand { get; }

        IConfigurationProgressControlViewModel ProgressControlViewModel { get; }
    }
}
