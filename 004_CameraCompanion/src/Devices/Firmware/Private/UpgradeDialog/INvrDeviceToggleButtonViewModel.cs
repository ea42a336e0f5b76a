using Axis.Core.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System;

namespace CameraCompanion.Devices.Firmware.Private.UpgradeDialog
{
    /// <summary>
    /// The members of NvrDeviceToggleButtonViewModel that its callers use.
    /// </summary>
    internal interface INvrDeviceToggleButtonViewModel : IDeviceToggleButtonViewModel
    {
        string ConnectedCamerasText { get; }
    }
}
