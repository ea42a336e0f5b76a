using System;
using System.Threading.Tasks;
using System.Windows;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.Properties;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Sites.Access.User.Private.CameraUsers;

namespace CameraCompanion.Sites.Access.User.Private
{
    /// <summary>
    /// The account dialogs over the site's devices: the operator and viewer accounts through the user access service,
    /// the admin account's password through the site password change.
    /// </summary>
    internal class UserAccountManager : IUserAccountManager
    {
        private readonly IViewService viewService;
        private readonly IUserAccessService userAccessService;
        private readonly IChangePasswordService changePasswordService;
        private readonly Func<AccountType, UserAccount, IAccountDialogViewModel> accountDialogProvider;
        private readonly Func<IAdminAccountDialogViewModel> adminAccountDialogProvider;

        public UserAccountManager(
            IViewService viewService,
            IUserAccessService userAccessService,
            IChangePasswordService changePasswordService,
            Func<AccountType, UserAccount, IAccountDialogViewModel> accountDialogProvider,
            Func<IAdminAccountDialogViewModel> adminAccountDialogProvider)
        {
            this.viewService = viewService;
            this.userAccessService = userAccessService;
            this.changePasswordService = changePasswordService;
            this.accountDialogProvider = accountDialogProvider;
            this.adminAccountDialogProvider = adminAccountDialogProvider;
        }

        public bool Enable(IViewModelBase host, AccountType accountType)
            => Edit(host, accountType, new UserAccount(AccountExist.OnNoCameras, true, false));

        /// <summary>
        /// The dialog sets the account up on the devices when OK is pressed.
        /// </summary>
        public bool Edit(IViewModelBase host, AccountType accountType, UserAccount userAccount)
            => viewService.ShowDialog<AccountDialog>(host, accountDialogProvider(accountType, userAccount)) == true;

        public void Disable(IViewModelBase host, AccountType accountType)
        {
            var isOperator = accountType == AccountType.Operator;
            if (viewService.ShowMessageBox(host, isOperator ? Resources.UserAccess_DisableOperatorText : Resources.UserAccess_DisableViewerText,
                    isOperator ? Resources.UserAccess_DisableOperatorTitle : Resources.UserAccess_DisableViewerTitle,
                    MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return;
            }

            Log.Info($"Removing the {accountType} account from the site's devices.");
            (isOperator ? userAccessService.RemoveOperatorAccountAsync() : userAccessService.RemoveViewerAccountAsync()).FailOnFaulted();
        }

        public async Task EditAdminAsync(IViewModelBase host)
        {
            var dialog = adminAccountDialogProvider();
            if (viewService.ShowDialog<AdminAccountDialog>(host, dialog) == true)
            {
                await changePasswordService.ChangePasswordAsync(dialog.Password);
            }
        }
    }
}
