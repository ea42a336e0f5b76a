using Common.Net;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using System.Threading;
using System;

namespace CameraCompanion.Devices.Discovery.Private.SimpleServiceDiscovery
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.Discovery.Private.SimpleServiceDiscovery.Private.ActiveReceiver"/> that its callers use.
    /// </summary>
    public interface IActiveReceiver : IReceiver
    {
    }
}
