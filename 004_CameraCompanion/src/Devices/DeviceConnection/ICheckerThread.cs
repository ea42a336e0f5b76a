using Axis.Core.Logging;
using Axis.Core.Threading;
using CameraCompanion.Common.Delay;
using System.Threading;
using System;

namespace CameraCompanion.Devices.DeviceConnection
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.DeviceConnection.Private.CheckerThread"/> that its callers use.
    /// </summary>
    public interface ICheckerThread
    {
        void Start();

        void Stop();
    }
}
