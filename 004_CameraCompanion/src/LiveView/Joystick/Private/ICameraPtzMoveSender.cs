using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.LiveView.Joystick.Private
{
    /// <summary>
    /// The members of <see cref="CameraPtzMoveSender"/> that its callers use.
    /// </summary>
    internal interface ICameraPtzMoveSender
    {
        Task StartSendingCameraMovementsAsync(Camera camera, IItemWaiter<CameraMovement> movements, CancellationToken ct);
    }
}
