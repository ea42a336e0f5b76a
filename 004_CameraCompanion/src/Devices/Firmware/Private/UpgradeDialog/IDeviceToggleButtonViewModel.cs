using Axis.Core.Contracts;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras.CameraSnapshot;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.ProductInfo;
using Common.Extensions;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System;

namespace CameraCompanion.Devices.Firmware.Private.UpgradeDialog
{
    /// <summary>
    /// The members of DeviceToggleButtonViewModel that its callers use.
    /// </summary>
    internal interface IDeviceToggleButtonViewModel : ISelectable, System.ComponentModel.INotifyPropertyChanged
    {
        event EventHandler<DeviceStateChangedEventArgs> DeviceStateChanged;

        Device Device { get; }

        string ModelName { get; }

        DeviceModelInfo DeviceModelInfo { get; }

        string ConnectionInformationText { get; set; }

        DeviceState DeviceState { get; set; }

        string ToolTip { get; set; }

        string Name { get; }

        IReadOnlyList<ICameraSnapshotViewModel> SnapshotViewModels { get; }
    }
}
