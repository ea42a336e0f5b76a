namespace CameraCompanion.Dewarp.Resources
{
    /// <summary>
    /// Status messages shown for a camera (the recording search names them as Dewarp.Resources.Status).
    /// </summary>
    public static class Status
    {
        public static string MessageCameraRequireAuthentication => "The camera requires authentication.";
    }
}
