namespace CameraCompanion.Cameras.ErrorStatus
{
    /// <summary>
    /// The kind of error a camera was last seen with, kept by ICameraErrorService.
    /// </summary>
    public enum CameraErrorStatus
    {
        None,
        Generic,
        Storage,
        Database,
        Unhandled
    }
}
