/*
 * An empty mediator message. OpenImageSettingsDialogCommand restarts recordings when one arrives
 * while its dialog is open.
 */
using Common.Mediating;

namespace CameraCompanion.Cameras.ImageSettings.Private
{
    internal class VideoNeedsReloadNotification : IMediatorData
    {
    }
}
