using System.Threading.Tasks;
using CameraCompanion.Properties;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Sites.Access.User.Private.CameraUsers;
using CameraCompanion.Sites.CreateSite.Private;
using Common.Help;

namespace CameraCompanion.Sites.Access.User.Private
{
    /// <summary>
    /// Sets the operator or viewer account up on every device of the site: with a password, which may not be the site's
    /// admin password, or without one (the devices' default password), with or without pan, tilt and zoom.
    /// </summary>
    internal class AccountDialogViewModel : HelpEnabledDialogViewModelBase, IAccountDialogViewModel
    {
        private readonly IUserAccessService userAccessService;

        public AccountDialogViewModel(AccountType accountType, UserAccount userAccount, IUserAccessService userAccessService,
            IPasswordService passwordService, IHelpService helpService)
            : base(HelpId.AccountDialog, helpService)
        {
            this.userAccessService = userAccessService;
            AccountType = accountType;
            var isOperator = accountType == AccountType.Operator;
            var exists = userAccount.Exists != AccountExist.OnNoCameras;
            DialogTitle = isOperator
                ? exists ? Resources.UserAccess_EditOperatorTitle : Resources.UserAccess_EnableOperatorTitle
                : exists ? Resources.UserAccess_EditViewerTitle : Resources.UserAccess_EnableViewerTitle;
            InformationText = isOperator
                ? exists ? Resources.UserAccess_UpdateOperatorText : Resources.UserAccess_EnableOperatorText
                : exists ? Resources.UserAccess_UpdateViewerText : Resources.UserAccess_EnableViewerText;
            IsUsingPassword = userAccount.HasPassword;
            CanUsePtz = userAccount.CanUsePtz;
            RegisterValidators(() => Password, () => IsUsingPassword, new ChangePasswordValidationRule(false, passwordService.Password));
            RegisterValidators(() => ConfirmPassword, () => IsUsingPassword, new ConfirmPasswordValidationRule(() => Password));
        }

        public string DialogTitle { get; }

        public string InformationText { get; }

        public AccountType AccountType { get; }

        public bool IsUsingPassword
        {
            get => Get<bool>();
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

        public bool CanUsePtz
        {
            get => Get<bool>();
            set => Set(value);
        }

        /// <summary>
        /// The dialog stays open when a device refuses the account, so it can be tried again or cancelled.
        /// </summary>
        protected override async Task<bool> OnOkAsync()
        {
            // Without a password the account has the devices' default one, which the account states read as no password.
            var password = IsUsingPassword ? Password : DefaultCredentials.DefaultAxisPassword;
            var result = AccountType == AccountType.Operator
                ? await userAccessService.AddOrUpdateOperatorAccountAsync(password, CanUsePtz)
                : await userAccessService.AddOrUpdateViewerAccountAsync(password, CanUsePtz);
            return result.Succeeded;
        }
    }
}
