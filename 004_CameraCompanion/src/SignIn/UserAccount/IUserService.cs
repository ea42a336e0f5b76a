/*
 * Fetches the user's account information asynchronously; the token allows the request to be
 * cancelled.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.SignIn.UserAccount
{
    internal interface IUserService
    {
        Task<UserAccountInfo> GetUserAccountInfoAsync(CancellationToken ct);
    }
}
