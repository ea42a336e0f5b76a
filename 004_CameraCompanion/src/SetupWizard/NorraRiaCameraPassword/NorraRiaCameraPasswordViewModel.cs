/*
 * Backs the wizard page where the user chooses a password for newly added cameras. Password and
 * ConfirmPassword are validated through registered rules, and both rules are registered together
 * with the hasTypedPassword flag. Navigation forward requires a typed, valid password that differs
 * from the default password constant; otherwise a warning box is shown. The page is skipped when
 * the configuration result has no added cameras. Returning to the page or leaving it backwards
 * clears the fields, and the chosen password is copied into the shared ConfigurationResult by
 * AppendConfigurationResult.
 */
namespace CameraCompanion.SetupWizard.NorraRiaCameraPassword
{
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Windows;
    using Axis.UI.Controls.Passwords;
    using Axis.UI.Mvvm;
    using Axis.UI.Mvvm.Validation;
    using global::Common.Help;
    using Common.UI.ValidationRules;
    using Properties;
    using Sites.Access.Password;
    using Sites.CreateSite.Private;

    internal class NorraRiaCameraPasswordViewModel : WizardPageViewModelBase, INorraRiaCameraPasswordViewModel
    {
        private readonly IViewService viewService;
        /// <summary>
        /// Becomes true in the Password setter and is cleared only by the constructor and
        /// ResetViewModel; both validator registrations and CanNavigateToNext read it.
        /// </summary>
        private bool hasTypedPassword;

        public NorraRiaCameraPasswordViewModel(IViewService viewService)
        {
            this.viewService = viewService;

            Password = string.Empty;
            // Must follow the Password assignment above, because the setter sets hasTypedPassword
            // to true.
            hasTypedPassword = false;

            RegisterValidators(() => Password, () => hasTypedPassword, new PasswordValidationRule(Resources.NorraRia_EmptyPasswordMessage));
            // The confirm rule reads Password through a lambda, so it compares against the current
            // password each time it runs, not the empty value from construction.
            RegisterValidators(() => ConfirmPassword, () => hasTypedPassword, new ConfirmPasswordValidationRule(() => Password));
        }

        public override HelpId HelpId
        {
            get
            {
                return HelpId.NorraRia_Settings_CameraPassword;
            }
        }

        public string Password
        {
            get
            {
                return Get<string>();
            }

            set
            {
                Set(value);
                hasTypedPassword = true;
                // Raises change notifications for every property, so dependent values such as
                // CanNavigateToNext and the confirm-field validation are re-read after each
                // keystroke.
                NotifyAllPropertiesChanged();
            }
        }

        public string ConfirmPassword
        {
            get
            {
                return Get<string>();
            }

            set
            {
                Set(value);
                NotifyAllPropertiesChanged();
            }
        }

        public PasswordStrength PasswordStrength
        {
            get
            {
                return Get<PasswordStrength>();
            }

            set
            {
                Set(value);
                NotifyAllPropertiesChanged();
            }
        }

        public override bool IsSkipped { get; protected set; }

        public override bool CanNavigateToNext
        {
            get
            {
                // The flag is checked first, so Validate is not called at all while the user has
                // not typed.
                return hasTypedPassword && Validate();
            }
        }

        public override void AppendConfigurationResult(ConfigurationResult configurationResult)
        {
            configurationResult.Password = Password;
        }

        public override void ApplyConfigurationResult(ConfigurationResult configurationResult, WizardDirection direction)
        {
            // With no added cameras the page is skipped and returns before IsSkipped is reset or
            // any fields are touched.
            if (!configurationResult.AddedCameras.Any())
            {
                IsSkipped = true;
                return;
            }

            IsSkipped = false;

            if (direction == WizardDirection.Backwards)
            {
                // On backwards navigation the stored password reverts to the default constant and
                // the fields are emptied, so the user must type the password again.
                configurationResult.Password = DefaultCredentials.DefaultAxisPassword;
                ResetViewModel();
            }
        }

        public override bool OnNavigatingToPrevious()
        {
            ResetViewModel();
            return true;
        }

        public override bool OnNavigatingToNext()
        {
            // Uses string ==, an ordinal case-sensitive comparison, so only an exact match with
            // the default password is blocked.
            if (Password == DefaultCredentials.DefaultAxisPassword)
            {
                // Regex.Unescape turns escape sequences stored in the resource text, such as \n,
                // into real characters before display.
                var defaultAxisPasswordMessage = Regex.Unescape(Resources.DefaultPasswordCantCreate_Message);
                viewService.ShowMessageBox(this, defaultAxisPasswordMessage, Resources.DefaultPasswordCantCreate_Title, MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            return true;
        }

        private void ResetViewModel()
        {
            Password = string.Empty;
            ConfirmPassword = string.Empty;
            // Cleared after both setters, because the Password setter sets it back to true.
            hasTypedPassword = false;
            NotifyAllPropertiesChanged();
        }
    }
}
