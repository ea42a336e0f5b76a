using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.Common.UI;
using CameraCompanion.Configuration.Caching.Nvr;
using CameraCompanion.Configuration;
using System.Threading.Tasks;
using System.Windows.Input;
using System;

namespace CameraCompanion.Devices.Nvr.Poe
{
    /// <summary>
    /// The members of RestartPoeViewModel that its callers use.
    /// </summary>
    internal interface IRestartPoeViewModel
    {
        IConcurrentObservableCollection<UInt32> Ports { get; }

        bool CanRestart { get; }

        ICommand RestartPoeCommand { get; }
    }
}
