using System.Threading.Tasks;

namespace CameraCompanion.LogIn.Private
{
    /// <summary>
    /// Service to notify and retrieve when logout tasks have completed.
    /// </summary>
    internal interface ILogOutCompletionService
    {
        /// <summary>
        /// Retrieve when a sign-out has been completed.
        /// </summary>
        Task WaitForSignOutAsync();
    }
}
