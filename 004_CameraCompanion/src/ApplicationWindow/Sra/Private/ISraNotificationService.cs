namespace CameraCompanion.ApplicationWindow.Sra.Private
{
    /// <summary>
    /// Whether the one-time "remote access discontinued" notice was shown to this user.
    /// </summary>
    internal interface ISraNotificationService
    {
        bool HasShown { get; set; }
    }
}
