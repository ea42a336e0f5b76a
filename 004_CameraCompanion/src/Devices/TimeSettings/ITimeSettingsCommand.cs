using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Common.UI.Progress;
using CameraCompanion.Common.UI;
using CameraCompanion.Configuration.Operations;
using CameraCompanion.Devices.TimeSettings.Private.Ntp;
using CameraCompanion.Recordings.ActionRules;
using Common.Commands;
using Common.Settings;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System;

namespace CameraCompanion.Devices.TimeSettings
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.TimeSettings.Private.TimeSettingsCommand"/> that its callers use.
    /// </summary>
    public interface ITimeSettingsCommand
    {
        string TrackName { get; }

        Task ExecuteAsync(object parameter = null);

        bool CanExecute(object parameter = null);
    }
}
