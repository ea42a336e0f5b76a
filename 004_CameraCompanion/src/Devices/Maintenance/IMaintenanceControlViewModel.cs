using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.Operations;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Properties;
using CameraCompanion.Devices.Refresh;
using CameraCompanion.SetupWizard;
using CameraCompanion.Devices.Storage;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;
using global::Common.Help;

namespace CameraCompanion.Devices.Maintenance
{
    /// <summary>
    /// The members of <see cref="MaintenanceControlViewModel"/> that its callers use.
    /// </summary>
    public interface IMaintenanceControlViewModel
    {
        MaintenanceState OperationState { get; set; }

        MaintenanceOperation Operation { get; set; }

        bool IsOperationPerformed { get; set; }

        bool CanCancel { get; }

        bool CanNavigateToNext { get; }

        HelpId HelpId { get; }

        bool IsSkipped { get; set; }

        void ApplyConfigurationResult(ConfigurationResult configurationResult, WizardDirection direction);

        void AppendConfigurationResult(ConfigurationResult configurationResult);
    }
}
