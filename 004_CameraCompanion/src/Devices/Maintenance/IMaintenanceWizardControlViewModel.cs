using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.Configuration.Operations;
using CameraCompanion.Recordings.RecordedVideoProvider;
using CameraCompanion.Devices.Refresh;
using CameraCompanion.SecurityMode;
using CameraCompanion.SetupWizard.Finish;
using CameraCompanion.SetupWizard.ReadyToInstall;
using CameraCompanion.SetupWizard.TiltOrientationSelection;
using CameraCompanion.SetupWizard;
using CameraCompanion.Sites.InternetSites;
using CameraCompanion.Devices.Storage;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System;
using global::Common.Help;

namespace CameraCompanion.Devices.Maintenance
{
    /// <summary>
    /// The members of <see cref="MaintenanceWizardControlViewModel"/> that its callers use.
    /// </summary>
    internal interface IMaintenanceWizardControlViewModel
    {
        bool IsUnloaded { get; set; }

        IWizardPage CurrentWizardPage { get; }

        bool CanCancel { get; }

        string NextButtonText { get; }
    }
}
