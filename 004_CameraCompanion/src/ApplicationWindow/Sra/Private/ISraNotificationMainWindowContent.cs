namespace CameraCompanion.ApplicationWindow.Sra.Private
{
    /// <summary>
    /// Main window page that shows the remote access notice once and then moves on.
    /// </summary>
    internal interface ISraNotificationMainWindowContent : IMainWindowContent
    {
    }
}
