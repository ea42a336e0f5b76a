using Axis.Core.DependencyInjection;
using Axis.Core.Extensions;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras.Status;
using CameraCompanion.Cameras;
using Common.Commands;
using CameraCompanion.Devices.Maintenance;
using CameraCompanion.Properties;
using CameraCompanion.RemoteAccess;
using System.Threading.Tasks;
using System.Windows;
using System;
using static System.FormattableString;

namespace CameraCompanion.Devices.FactoryDefault
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.FactoryDefault.Private.FactoryDefaultCommand"/> that its callers use.
    /// </summary>
    public interface IFactoryDefaultCommand
    {
        bool CanExecute(object parameter = null);

        void Execute(object parameter = null);
    }
}
