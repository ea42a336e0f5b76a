using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using Axis.Vapix.Param.ParameterDefinitions;
using CameraCompanion.Cameras.ImageSettings.Private.GroupInfo;
using CameraCompanion.Cameras.Status;
using CameraCompanion.Configuration.Operations;
using CameraCompanion.Configuration;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Properties;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.Wrappers.Vapix.Param;
using Common.Commands;
using Common.Mediating;
using Parameter = Axis.Core.Contracts.Parameter;
using System.Threading.Tasks;
using System.Windows;
using System;

namespace CameraCompanion.Cameras.ImageSettings
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Cameras.ImageSettings.Private.OpenImageSettingsDialogCommand"/> that its callers use.
    /// </summary>
    public interface IOpenImageSettingsDialogCommand
    {
        string TrackName { get; }

        bool CanExecute(object parameter = null);

        Task ExecuteAsync(object parameter = null);
    }
}
