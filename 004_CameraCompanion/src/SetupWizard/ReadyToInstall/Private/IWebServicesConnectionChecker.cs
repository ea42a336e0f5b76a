/*
 * Declares an internal async connectivity check that answers with a bool and takes no cancellation
 * token.
 */
namespace CameraCompanion.SetupWizard.ReadyToInstall.Private
{
    using System.Threading.Tasks;

    internal interface IWebServicesConnectionChecker
    {
        Task<bool> CanConnectToAccWebServicesAsync();
    }
}
