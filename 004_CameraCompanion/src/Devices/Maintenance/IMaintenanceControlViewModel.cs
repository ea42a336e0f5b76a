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
    internal interface IMaintenanceControlViewModel : IWizardPage
    {
        MaintenanceState OperationState { get; }

        MaintenanceOperation Operation { get; }

        bool IsOperationPerformed { get; }

        bool CanCancel { get; }

        bool CanNavigateToNext { get; }

        HelpId HelpId { get; }

        bool IsSkipped { get; }

        void ApplyConfigurationResult(ConfigurationResult configurationResult, WizardDirection direction);

        void AppendConfigurationResult(ConfigurationResult configurationResult);
    }
}
