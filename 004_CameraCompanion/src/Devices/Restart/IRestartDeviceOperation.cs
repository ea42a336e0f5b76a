using Axis.Core.Logging;
using CameraCompanion.Configuration.Operations;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Properties;
using System.Threading.Tasks;
using System.Threading;

namespace CameraCompanion.Devices.Restart
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.Restart.Private.RestartDeviceOperation"/> that its callers use.
    /// </summary>
    public interface IRestartDeviceOperation : IDeviceOperation
    {
        string Description { get; }

        Task RunAsync(Device device);
    }
}
