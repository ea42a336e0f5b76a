/*
 * Dialog view model that shows the signed-in user's name and email and offers sign-out. On load it
 * hides the account panel behind a progress indicator, fetches account info on a thread-pool
 * thread through IUserService, then fills the bound properties and swaps the panels. Sign-out is
 * refused while a wizard runs or a camera session is logged in, and otherwise needs the user's
 * confirmation.
 */
using Axis.UI.Mvvm;
using Axis.UI.Mvvm.IoC;
using Axis.Web.OAuth;
using Common.Help;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Axis.Core.Logging;
using CameraCompanion.Cameras;
using CameraCompanion.Properties;
using System.Text.RegularExpressions;
using System.Threading;

namespace CameraCompanion.SignIn.UserAccount.Private
{
    internal class UserAccountDialogViewModel : HelpEnabledDialogViewModelBase, IUserAccountDialogViewModel
    {
        private readonly IUserService userService;
        private readonly ICommand signOutCommand;
        private readonly ISignOutService signOutService;
        private readonly IViewService viewService;
        private readonly ICameraService cameraService;

        public UserAccountDialogViewModel(IUserService userService, IHelpService helpService, ISignOutService signOutService, IViewService viewService, ICameraService cameraService)
            : base(HelpId.UserAccountDialog, helpService)
        {
            this.signOutService = signOutService;
            this.viewService = viewService;
            this.cameraService = cameraService;
            this.userService = userService;
            signOutCommand = new RelayCommand(SignOut);
            // Start empty rather than null so bindings show nothing before the load completes.
            Name = string.Empty;
            Email = string.Empty;
        }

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

        /// <summary>
        /// Progress is shown before the fetch so earlier values are cleared; if the fetch throws,
        /// the exception leaves this method and the progress indicator stays visible.
        /// </summary>
        public override async Task OnLoadedAsync()
        {
            ShowProgress();
            await GetUserAccountInfoAsync();
        }

        private async Task GetUserAccountInfoAsync()
        {
            var userAccount = default(UserAccountInfo);
            // Runs the service call off the calling thread; the outer await resumes on the
            // caller's context, so ShowUserAccount sets the bound properties there.
            await Task.Run(async () =>
            {
                userAccount = await userService.GetUserAccountInfoAsync(CancellationToken.None);
            });

            ShowUserAccount(userAccount);
        }

        private void ShowUserAccount(UserAccountInfo userAccount)
        {
            Email = userAccount.Email;
            // Joins and trims so a missing part leaves no stray space: an empty first name with
            // last name Smith gives Smith, and both empty gives an empty name, which collapses the
            // name line.
            Name = (userAccount.FirstName + " " + userAccount.LastName).Trim();

            NameVisibility = string.IsNullOrWhiteSpace(Name) ? Visibility.Collapsed : Visibility.Visible;

            // With neither field usable, the email line shows the failure text instead, so the
            // dialog never ends up blank after loading.
            if (string.IsNullOrWhiteSpace(Email) && string.IsNullOrWhiteSpace(Name))
            {
                Email = Resources.UserAccount_Failed;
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
            // Hidden, unlike Collapsed, keeps the panel's layout space while the progress
            // indicator shows.
            UserAccountVisibility = Visibility.Hidden;
        }

        private void SignOut()
        {
            if (signOutService.IsInWizard())
            {
                viewService.ShowMessageBox(this, Resources.UserAccount_NoSignOutInWizard, Resources.UserAccount_CanNotSignOutTitle, MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            if (cameraService.IsLoggedIn)
            {
                viewService.ShowMessageBox(this, Resources.UserAccount_NoSignOutWhenLoggedIn, Resources.UserAccount_CanNotSignOutTitle, MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // Unescape turns escape sequences written in the resource text, such as a newline,
            // into real characters.
            if (viewService.ShowMessageBox(this, Regex.Unescape(Resources.UserAccount_ConfirmSignOutMessage), Resources.UserAccount_ConfirmSignOutTitle, MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
            {
                Log.Info("ControlEvent - Sign out");

                DialogResultCommand.Execute(true);
                signOutService.SignOut();
            }
        }
    }
}
