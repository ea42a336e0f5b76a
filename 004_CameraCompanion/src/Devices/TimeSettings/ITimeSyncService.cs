using CameraCompanion.Devices.TimeSettings.Private;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System;

namespace CameraCompanion.Devices.TimeSettings
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.TimeSettings.Private.TimeSyncService"/> that its callers use.
    /// </summary>
    internal interface ITimeSyncService
    {
        Task<TimeSyncResult> SyncAllDevicesAsync(CancellationToken ct);
    }
}
