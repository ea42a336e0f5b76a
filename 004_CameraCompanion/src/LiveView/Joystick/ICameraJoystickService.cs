using CameraCompanion.Cameras;

namespace CameraCompanion.LiveView.Joystick
{
    /// <summary>
    /// Points the joystick at one camera, or detaches it.
    /// </summary>
    internal interface ICameraJoystickService
    {
        void SetCamera(Camera camera);

        void DeactivateJoystickSetCamera();
    }
}
