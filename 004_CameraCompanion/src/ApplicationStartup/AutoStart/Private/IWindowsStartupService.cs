namespace CameraCompanion.ApplicationStartup.AutoStart.Private
{
    /// <summary>
    /// Adds the application to, or removes it from, the programs Windows starts at sign-in.
    /// </summary>
    internal interface IWindowsStartupService
    {
        void AddApplicationToWindowsStartup();

        void RemoveApplicationFromWindowsStartup();
    }
}
