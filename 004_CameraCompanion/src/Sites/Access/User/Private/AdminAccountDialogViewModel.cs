using System.Windows;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Sites.CreateSite.Private;
using Common.Help;

namespace CameraCompanion.Sites.Access.User.Private
{
    /// <summary>
    /// The new password of the admin account, which is the site password: the current one is asked for first when the
    /// site has one. OK only checks the input; the account manager changes the password on the devices.
    /// </summary>
    internal class AdminAccountDialogViewModel : HelpEnabledDialogViewModelBase, IAdminAccountDialogViewModel
    {
        public AdminAccountDialogViewModel(IPasswordService passwordService, IChangePasswordService changePasswordService, IHelpService helpService)
            : base(HelpId.AdminAccountDialog, helpService)
        {
            var sitePassword = passwordService.Password;
            var isProtected = changePasswordService.IsPasswordProtected;
            CurrentPasswordVisibility = isProtected ? Visibility.Visible : Visibility.Collapsed;
            RegisterValidators(() => CurrentPassword, () => isProtected, new ConfirmPasswordValidationRule(() => sitePassword));
            RegisterValidators(() => Password, new ChangePasswordValidationRule(true, sitePassword));
            RegisterValidators(() => ConfirmPassword, new ConfirmPasswordValidationRule(() => Password));
        }

        public string CurrentPassword
        {
            get => Get<string>();
            set => Set(value);
        }

        public string Password
        {
            get => Get<string>();
            set => Set(value);
        }

        public string ConfirmPassword
        {
            get => Get<string>();
            set => Set(value);
        }

        public Visibility CurrentPasswordVisibility
        {
            get => Get<Visibility>();
            set => Set(value);
        }
    }
}
