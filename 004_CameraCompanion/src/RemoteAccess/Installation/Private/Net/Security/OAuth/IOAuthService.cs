/*
 * Declares an internal sign-in taking a user name and password and returning TokenCredentials; it
 * cannot be cancelled.
 */
namespace CameraCompanion.RemoteAccess.Installation.Private.Net.Security.OAuth
{
    using System.Threading.Tasks;

    using Axis.Web.OAuth;

    internal interface IOAuthService
    {
        Task<TokenCredentials> LogInAsync(string userName, string password);
    }
}
