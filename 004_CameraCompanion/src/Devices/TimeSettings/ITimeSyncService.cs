using Axis.Core.Logging;
using Axis.Vapix.Parameters;
using Axis.Vapix;
using Axis.Web.Extensions;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.Operations;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.Wrappers.Vapix.Param;
using Common.OS;
using Common.System;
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
    public interface ITimeSyncService
    {
        Task<TimeSyncResult> SyncAllDevicesAsync(CancellationToken ct);
    }
}
