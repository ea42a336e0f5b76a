using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using CameraCompanion.ApplicationStartup.Services;
using CameraCompanion.Devices.CollectionChanges;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System;

namespace CameraCompanion.Devices.DeviceConnection
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.DeviceConnection.Private.PeriodicConnectivityChecker"/> that its callers use.
    /// </summary>
    public interface IPeriodicConnectivityChecker
    {
        void Start();
    }
}
