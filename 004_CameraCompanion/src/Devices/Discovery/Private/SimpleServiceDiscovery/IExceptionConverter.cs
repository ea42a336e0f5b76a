using Axis.Core.Logging;
using System.Net.Sockets;
using System.Threading.Tasks;
using System;

namespace CameraCompanion.Devices.Discovery.Private.SimpleServiceDiscovery
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.Discovery.Private.SimpleServiceDiscovery.Private.ExceptionConverter"/> that its callers use.
    /// </summary>
    public interface IExceptionConverter
    {
        Task ConvertUdpExceptionsAsync(Task input);
    }
}
