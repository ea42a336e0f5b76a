using CameraCompanion.Cameras;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Configuration.Operations;
using System.Linq;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Refresh
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.Refresh.Private.DeviceRefreshOperation"/> that its callers use.
    /// </summary>
    public interface IDeviceRefreshOperation
    {
        string Description { get; }

        Task RunAsync(Device device);
    }
}
