namespace CameraCompanion.ApplicationWindow.Sra
{
    /// <summary>
    /// Main window page that gives the one-time notice that secure remote access is discontinued.
    /// </summary>
    internal interface ISraNotificationMainWindowContent : IMainWindowContent
    {
    }
}
