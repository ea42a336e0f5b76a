using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Core;
using Axis.UI.Mvvm;
using CameraCompanion.Properties;
using CameraCompanion.SetupWizard;
using Common.Help;
using System.Linq;
using System.Windows.Input;
using System.Windows;
using System;

namespace CameraCompanion.Devices.Maintenance
{
    /// <summary>
    /// The members of <see cref="MaintenanceDialogViewModel"/> that its callers use.
    /// </summary>
    internal interface IMaintenanceDialogViewModel
    {
        ICommand CloseCommand { get; }

        IMaintenanceWizardControlViewModel MaintenanceWizardControlViewModel { get; }

        void OnLoaded();

        void OnUnloaded();
    }
}
