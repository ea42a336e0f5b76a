/*
 * Declares the management of operator and viewer accounts, hosted by a view model: enable, disable
 * and edit one account type, plus an async edit of the admin account.
 */
using Axis.UI.Mvvm;
using CameraCompanion.Sites.Access.User.Private;
using CameraCompanion.Sites.Access.User.Private.CameraUsers;
using System.Threading.Tasks;

namespace CameraCompanion.Sites.Access.User {
    internal interface IUserAccountManager {
        bool Enable(IViewModelBase host, AccountType accountType);
        void Disable(IViewModelBase host, AccountType accountType);
        bool Edit(IViewModelBase host, AccountType accountType, UserAccount userAccount);
        Task EditAdminAsync(IViewModelBase host);
    }
}
