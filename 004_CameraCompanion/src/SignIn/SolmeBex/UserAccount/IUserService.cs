/*
 * Declares an async, cancellable fetch of user account information.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.SignIn.SolmeBex.UserAccount {
    internal interface IUserService {
        Task<UserAccountInfo> GetUserAccountInfoAsync(CancellationToken ct);
    }
}
