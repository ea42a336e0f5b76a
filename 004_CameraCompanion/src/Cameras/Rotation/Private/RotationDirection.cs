/*
 * Names the two turn directions passed to the rotation service.
 */
namespace CameraCompanion.Cameras.Rotation.Private
{
    internal enum RotationDirection
    {
        Clockwise,
        Counterclockwise
    }
}
