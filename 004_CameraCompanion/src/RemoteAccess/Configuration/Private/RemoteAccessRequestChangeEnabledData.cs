/*
 * Mediator payload that pairs a remote access camera view model with a requested enabled flag;
 * both are fixed at construction.
 */
using Common.Mediating;

namespace CameraCompanion.RemoteAccess.Configuration.Private
{
    internal class RemoteAccessRequestChangeEnabledData : IMediatorData
    {
        public RemoteAccessRequestChangeEnabledData(IRemoteAccessCameraViewModel cameraVm, bool enabled)
        {
            CameraVm = cameraVm;
            Enabled = enabled;
        }

        public IRemoteAccessCameraViewModel CameraVm { get; }
        public bool Enabled { get; }
    }
}
