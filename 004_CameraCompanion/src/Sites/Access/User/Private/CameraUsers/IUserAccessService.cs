/*
 * Declares operator and viewer account handling: reading account states, adding or updating either
 * account with a password and a Ptz access flag, or removing either. Each of these returns an
 * operation result.
 */
using System.Threading.Tasks;

namespace CameraCompanion.Sites.Access.User.Private.CameraUsers {
    internal interface IUserAccessService {
        Task<UserAccounts> GetAccountStatesAsync();
        Task<AccountOperationResult> AddOrUpdateOperatorAccountAsync(string newPassword, bool hasPtzAccess);
        Task<AccountOperationResult> AddOrUpdateViewerAccountAsync(string newPassword, bool hasPtzAccess);
        Task<AccountOperationResult> RemoveOperatorAccountAsync();
        Task<AccountOperationResult> RemoveViewerAccountAsync();
    }
}
