using System.Threading.Tasks;

namespace CameraCompanion.LiveView.DoorStation.Private
{
    /// <summary>
    /// The members of <see cref="DoorControlService"/> that its callers use.
    /// </summary>
    internal interface IDoorControlService
    {
        Task<bool> OpenDoorAsync(string serialNumber);
    }
}
