namespace CameraCompanion.Cameras.Rotation
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Cameras.Rotation.Private.RotateClockwiseCommand"/> that its callers use.
    /// </summary>
    public interface IRotateClockwiseCommand
    {
    }
}
