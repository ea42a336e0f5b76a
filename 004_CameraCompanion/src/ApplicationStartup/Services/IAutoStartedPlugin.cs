namespace CameraCompanion.ApplicationStartup.Services
{
    /// <summary>
    /// A service that the service starter starts once the application has started.
    /// </summary>
    public interface IAutoStartedPlugin
    {
        void Start();
    }
}
