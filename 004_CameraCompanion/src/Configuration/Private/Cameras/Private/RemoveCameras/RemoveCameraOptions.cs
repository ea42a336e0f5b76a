/*
 * Immutable options for removing a camera; it carries only whether that camera's recordings should
 * be stopped.
 */
namespace CameraCompanion.Configuration.Private.Cameras.Private.RemoveCameras
{
    internal class RemoveCameraOptions
    {
        public RemoveCameraOptions(bool isStoppingRecordings)
        {
            IsStoppingRecordings = isStoppingRecordings;
        }

        public bool IsStoppingRecordings { get; }
    }
}
