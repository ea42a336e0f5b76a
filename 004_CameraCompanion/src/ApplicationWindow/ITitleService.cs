namespace CameraCompanion.ApplicationWindow
{
    /// <summary>
    /// The title of the main window.
    /// </summary>
    internal interface ITitleService
    {
        string Title { get; }
    }
}
