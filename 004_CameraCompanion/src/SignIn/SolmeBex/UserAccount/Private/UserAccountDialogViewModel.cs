/*
 * Drives the user account dialog. Loading clears the fields, shows progress and fetches the
 * account info on a thread-pool task, then fills Email and Name and swaps progress for the account
 * panel. Sign out is refused with an information box while in the wizard or while the site session
 * is logged in. Otherwise it needs a Yes confirmation, after which the dialog closes and the
 * sign-out service runs.
 */
using Axis.Core.Logging;
using Axis.UI.Mvvm;

using Common.Help;

using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

using CameraCompanionResources = CameraCompanion.Properties.Resources;

namespace CameraCompanion.SignIn.SolmeBex.UserAccount.Private
{
    internal class UserAccountDialogViewModel : HelpEnabledDialogViewModelBase, IUserAccountDialogViewModel
    {
        private readonly IUserService userService;
        private readonly ICommand signOutCommand;
        private readonly ISignOutService signOutService;
        private readonly IViewService viewService;
        private readonly Sites.ISiteSession siteSession;

        [ExcludeFromCodeCoverage]
        public ICommand SignOutCommand => signOutCommand;

        public Visibility ProgressVisibility
        {
            get => Get<Visibility>();
            private set => Set(value);
        }

        public Visibility UserAccountVisibility
        {
            get => Get<Visibility>();
            private set => Set(value);
        }

        public string Email
        {
            get => Get<string>();
            private set => Set(value);
        }

        public string Name
        {
            get => Get<string>();
            private set => Set(value);
        }

        public Visibility NameVisibility
        {
            get => Get<Visibility>();
            private set => Set(value);
        }

        public UserAccountDialogViewModel(IUserService userService, IHelpService helpService, ISignOutService signOutService, IViewService viewService, Sites.ISiteSession siteSession)
            : base(HelpId.UserAccount, helpService)
        {
            this.signOutService = signOutService;
            this.viewService = viewService;
            this.siteSession = siteSession;
            this.userService = userService;

            signOutCommand = new RelayCommand(SignOut);

            // Starts with empty strings so bindings see text rather than null before OnLoadedAsync
            // runs.
            Name = String.Empty;
            Email = String.Empty;
        }

        public override async Task OnLoadedAsync()
        {
            // ShowProgress must run before the await so old values are cleared and progress shows
            // during the fetch.
            ShowProgress();
            await GetUserAccountInfoAsync();
        }

        private async Task GetUserAccountInfoAsync()
        {
            UserAccountInfo userAccount = null;

            // Task.Run keeps the service call off the calling thread, and the lambda writes into
            // the captured local. The await resumes on the caller's context before ShowUserAccount
            // sets bound properties.
            await Task.Run(async () => userAccount = await userService.GetUserAccountInfoAsync(System.Threading.CancellationToken.None));

            ShowUserAccount(userAccount);
        }

        private void ShowUserAccount(UserAccountInfo userAccount)
        {
            Email = userAccount.Email;
            // Joining then trimming tolerates missing parts: 'Ann' and '' give 'Ann ', trimmed to
            // 'Ann'. Two empty parts give ' ', trimmed to '', which collapses the name row.
            Name = (userAccount.FirstName + " " + userAccount.LastName).Trim();
            NameVisibility = string.IsNullOrWhiteSpace(Name) ? Visibility.Collapsed : Visibility.Visible;

            // With neither value present, as with the empty UserAccountInfo that UserService
            // returns, the Email slot shows the failure text instead.
            if (string.IsNullOrWhiteSpace(Email) && string.IsNullOrWhiteSpace(Name))
            {
                Email = CameraCompanionResources.UserAccount_Failed;
            }

            ProgressVisibility = Visibility.Collapsed;
            UserAccountVisibility = Visibility.Visible;

            Log.Info("SolmeBex user: {0}, {1}", Name, Email);
        }

        private void ShowProgress()
        {
            Name = string.Empty;
            Email = string.Empty;
            ProgressVisibility = Visibility.Visible;
            // Hidden rather than Collapsed keeps the account panel's layout space while progress
            // shows.
            UserAccountVisibility = Visibility.Hidden;
        }

        private void SignOut()
        {
            // The wizard case is checked before the logged-in case, and confirmation is asked only
            // when neither applies.
            if (signOutService.IsInWizard())
            {
                viewService.ShowMessageBox(this, CameraCompanionResources.UserAccount_NoSignOutInWizard, CameraCompanionResources.UserAccount_CanNotSignOutTitle, MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else if (siteSession.IsLoggedIn)
            {
                viewService.ShowMessageBox(this, CameraCompanionResources.UserAccount_NoSignOutWhenLoggedIn, CameraCompanionResources.UserAccount_CanNotSignOutTitle, MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                // Regex.Unescape turns escape sequences such as \n stored in the resource text
                // into real characters before display.
                var result = viewService.ShowMessageBox(this, System.Text.RegularExpressions.Regex.Unescape(CameraCompanionResources.UserAccount_ConfirmSignOutMessage), CameraCompanionResources.UserAccount_ConfirmSignOutTitle, MessageBoxButton.YesNo, MessageBoxImage.Information);
                if (result == MessageBoxResult.Yes)
                {
                    Log.Info("ControlEvent - Sign out");

                    // The dialog is closed with a true result first, and only then is SignOut
                    // called.
                    DialogResultCommand.Execute(true);
                    signOutService.SignOut();
                }
            }
        }
    }
}
