/*
 * Mediator payload that carries one remote access camera view model, which is set in the
 * constructor and is read-only.
 */
using Common.Mediating;

namespace CameraCompanion.RemoteAccess.Configuration.Private
{
    internal class RemoteAccessRefreshStatusData : IMediatorData
    {
        public RemoteAccessRefreshStatusData(IRemoteAccessCameraViewModel cameraVm)
        {
            CameraVm = cameraVm;
        }

        public IRemoteAccessCameraViewModel CameraVm { get; }
    }
}
