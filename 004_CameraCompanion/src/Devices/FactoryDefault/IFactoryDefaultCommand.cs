using Axis.Core.DependencyInjection;
using Axis.Core.Extensions;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using Cameras.Status;
using Cameras;
using Common.Commands;
using Maintenance;
using Properties;
using RemoteAccess;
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
