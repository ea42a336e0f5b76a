using Axis.UI.Mvvm;
using CameraCompanion.Cameras.Status;
using CameraCompanion.Common.UI.Commands;
using CameraCompanion.Configuration;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Properties;
using Common.Commands;
using System.Threading.Tasks;
using System;

namespace CameraCompanion.Devices.Restart
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.Restart.Private.RestartCommand"/> that its callers use.
    /// </summary>
    public interface IRestartCommand
    {
        string TrackName { get; }

        bool CanExecute(object parameter = null);

        Task ExecuteAsync(object parameter = null);
    }
}
