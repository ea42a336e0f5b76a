using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Common.UI.Progress;
using CameraCompanion.Common.UI.ValidationRules;
using CameraCompanion.Properties;
using Common.Help;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Windows.Input;
using System.Windows;
using System;

namespace CameraCompanion.Devices.TimeSettings
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.TimeSettings.Private.TimeSettingsDialogViewModel"/> that its callers use.
    /// </summary>
    public interface ITimeSettingsDialogViewModel
    {
        ICommand SetTimeCommand { get; }

        bool IsDefaultNtp { get; set; }

        bool IsCustomNtp { get; set; }

        bool IsAllSameCustomNtp { get; set; }

        string CustomNtpAddress { get; set; }

        Visibility WarningVisibility { get; }

        void OnLoaded();
    }
}
