using Axis.Core.Logging;
using Axis.UI.Mvvm;
using Configuration.Operations;
using Recordings.RecordedVideoProvider;
using Refresh;
using SecurityMode;
using SetupWizard.Finish;
using SetupWizard.ReadyToInstall;
using SetupWizard.TiltOrientationSelection;
using SetupWizard;
using Sites.InternetSites;
using Storage;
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
    public interface IMaintenanceWizardControlViewModel
    {
        bool IsUnloaded { get; set; }

        bool CanCancel { get; }

        string NextButtonText { get; }
    }
}
