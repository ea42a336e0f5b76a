using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Applications;

namespace CameraCompanion.LiveView.DoorStation.NotificationApplication.Private
{
    /// <summary>
    /// Installs and starts the door-station notification add-on, and configures it to send the
    /// device's call events through the notification service.
    /// </summary>
    internal interface IDoorStationApplicationService : ICameraApplicationService
    {
        Task ConfigureApplicationAsync(Device device, CancellationToken ct);
    }
}
