using Axis.Core.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive;
using System.Threading.Tasks;
using System;
using CameraCompanion.Cameras.CameraSnapshot;

namespace CameraCompanion.Devices.Firmware.Private.UpgradeDialog
{
    /// <summary>
    /// The members of CameraDeviceToggleButtonViewModel that its callers use.
    /// </summary>
    internal interface ICameraDeviceToggleButtonViewModel : IDeviceToggleButtonViewModel
    {
        string CameraCountText { get; }

        ICameraSnapshotViewModel CameraSnapshotViewModel { get; }
    }
}
