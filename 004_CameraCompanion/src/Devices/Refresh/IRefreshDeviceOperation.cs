using CameraCompanion.Configuration.Caching;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Refresh
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.Refresh.Private.RefreshDeviceOperation"/> that its callers use.
    /// </summary>
    public interface IRefreshDeviceOperation : CameraCompanion.Configuration.Operations.IDeviceOperation
    {
        string Description { get; }

        Task RunAsync(Device device);
    }
}
