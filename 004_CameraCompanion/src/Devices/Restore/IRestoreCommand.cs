using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras.Status;
using CameraCompanion.Cameras;
using CameraCompanion.Common.UI.Commands;
using CameraCompanion.Configuration;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices;
using Common.Commands;
using System.Windows;
using System;

namespace CameraCompanion.Devices.Restore
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.Restore.Private.RestoreCommand"/> that its callers use.
    /// </summary>
    public interface IRestoreCommand
    {
        string TrackName { get; }

        bool CanExecute(object parameter = null);

        void ExecuteCommand(object parameter = null);
    }
}
