using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System;

namespace CameraCompanion.Devices.DeviceConnection
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.DeviceConnection.Private.DeviceConnectionInfoCache"/> that its callers use.
    /// </summary>
    public interface IResettableDeviceConnectionInfoCache
    {
        Task ResetConnectionInfoToHttpAsync(string serialNumber);
    }
}
