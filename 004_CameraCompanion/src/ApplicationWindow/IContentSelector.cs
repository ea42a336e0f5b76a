namespace CameraCompanion.ApplicationWindow
{
    /// <summary>
    /// Chooses the pages the main window shows, from the first one at start onwards.
    /// </summary>
    internal interface IContentSelector
    {
        void Start();
    }
}
