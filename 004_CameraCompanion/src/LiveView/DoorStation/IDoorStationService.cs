using System.Threading.Tasks;
using CameraCompanion.Devices;

namespace CameraCompanion.LiveView.DoorStation
{
    /// <summary>
    /// The members of <see cref="Private.DoorStationService"/> that its callers use.
    /// </summary>
    public interface IDoorStationService
    {
        Task<bool> IsDoorStationAsync(Device device);
    }
}
