using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Common.Delay;
using CameraCompanion.Configuration.Operations;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Restart;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.ConnectedDevices;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using System;
using static System.Actions;

namespace CameraCompanion.Devices.Nvr.Poe
{
    /// <summary>
    /// The members of RestartPoeService that its callers use.
    /// </summary>
    internal interface IRestartPoeService
    {
        Task RestartPoeAsync(string serial, uint port, CancellationToken ct);
    }
}
