using Common.Help;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.Common.UI.Scheduling.UI.Scheduling;
using CameraCompanion.Configuration.NonCameraDeviceConfig.Private.ViewModels.Item;
using CameraCompanion.Devices.CollectionChanges;
using CameraCompanion.NonCameraDevices;
using CameraCompanion.Properties;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Input;
using System;

namespace CameraCompanion.Configuration.NonCameraDeviceConfig
{
    /// <summary>
    /// The members of DevicesConfigurationViewModel that its callers use.
    /// </summary>
    internal interface IDevicesConfigurationViewModel : IConfigurationItem
    {
        string Title { get; }

        string ToolTip { get; }

        HelpId HelpId { get; }

        string TrackName { get; }

        ObservableCollection<IDeviceItemViewModel> Devices { get; }

        IDeviceItemViewModel SelectedDevice { get; set; }

        CameraCompanion.Devices.Restart.IRestartCommand RestartCommand { get; }

        CameraCompanion.Devices.Restore.IRestoreCommand RestoreCommand { get; }

        CameraCompanion.Devices.TimeSettings.ITimeSettingsCommand TimeSettingsCommand { get; }
    }
}
