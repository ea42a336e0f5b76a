namespace CameraCompanion.Devices.TiltOrientations
{
    /// <summary>
    /// How a camera is mounted, as read from the device; NotApplicable for cameras without dewarp.
    /// </summary>
    public enum TiltOrientation
    {
        NotApplicable,
        Ceiling,
        Wall,
        Desk,
        Unknown,
    }
}
