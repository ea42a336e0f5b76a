using Axis.Core.Contracts;
using Axis.Core.Logging;
using System.Collections.Generic;
using System;
using CameraCompanion.Devices.ProductInfo;

namespace CameraCompanion.Devices.Firmware.Private.UpgradeDialog
{
    /// <summary>
    /// The members of DeviceButtonFactory that its callers use.
    /// </summary>
    internal interface IDeviceButtonFactory
    {
        IReadOnlyCollection<IDeviceToggleButtonViewModel> CreateViewModels(IReadOnlyCollection<DeviceModelInfo> deviceInfoList);
    }
}
