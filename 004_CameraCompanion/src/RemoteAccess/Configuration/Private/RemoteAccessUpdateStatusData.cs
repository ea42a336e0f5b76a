/*
 * Immutable mediator payload describing one status update: a target, the ticked and configurable
 * flags, and a RemoteAccessStatus. One constructor targets a Camera and the other a Device stored
 * as NvrTunnel. Each constructor sets only its own target, so the other target stays null.
 */
using Common.Mediating;
using CameraCompanion.Cameras;
using CameraCompanion.RemoteAccess.Installation;
using CameraCompanion.Devices;

namespace CameraCompanion.RemoteAccess.Configuration.Private
{
    internal class RemoteAccessUpdateStatusData : IMediatorData
    {
        public RemoteAccessUpdateStatusData(Camera camera, bool ticked, bool configurable, RemoteAccessStatus status)
        {
            Camera = camera;
            Ticked = ticked;
            Configurable = configurable;
            Status = status;
        }

        public RemoteAccessUpdateStatusData(Device nvrTunnel, bool ticked, bool configurable, RemoteAccessStatus status)
        {
            NvrTunnel = nvrTunnel;
            Ticked = ticked;
            Configurable = configurable;
            Status = status;
        }

        /// <summary>
        /// Null when the Device constructor was used, just as NvrTunnel is null when the Camera
        /// constructor was used.
        /// </summary>
        public Camera Camera { get; }
        public Device NvrTunnel { get; }
        public bool Ticked { get; }
        public bool Configurable { get; }
        public RemoteAccessStatus Status { get; }
    }
}
