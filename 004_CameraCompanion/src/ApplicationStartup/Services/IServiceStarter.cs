/*
 * Declares the single operation used to start the application's services.
 */
namespace CameraCompanion.ApplicationStartup.Services
{
    internal interface IServiceStarter
    {
        void StartServices();
    }
}
