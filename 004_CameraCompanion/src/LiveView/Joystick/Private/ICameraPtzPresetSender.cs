using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.LiveView.Joystick.Private
{
    /// <summary>
    /// Sends the PTZ presets chosen with the joystick's preset buttons to a camera.
    /// </summary>
    internal interface ICameraPtzPresetSender
    {
        Task StartSendingGotoPresetAsync(Camera camera, IItemWaiter<int> presetIndexes, CancellationToken ct);
    }
}
