/*
 * View model for the create-site wizard page: it holds the site name and an optional site
 * password, validates them, and writes them into the shared ConfigurationResult.
 * ApplyConfigurationResult resets the fields unless the direction is backwards. OnNavigatingToNext
 * refuses the default device password. AppendConfigurationResult hands the values on. hasChanged
 * records whether a password has been assigned since the last reset: the Password setter sets it,
 * and each reset clears it afterwards.
 */
namespace CameraCompanion.Sites.CreateSite.Private
{
    using System.Diagnostics.CodeAnalysis;
    using System.Text.RegularExpressions;
    using System.Windows;

    using CameraCompanion.Common.UI.ValidationRules;
    using CameraCompanion.Sites.Access.Password;
    using CameraCompanion.SetupWizard;
    using global::Common.Help;
    using Axis.UI.Controls.Passwords;
    using Axis.UI.Mvvm;

    internal class CreateSiteControlViewModel : WizardPageViewModelBase, ICreateSiteControlViewModel
    {
        private readonly ISiteService siteService;
        private readonly IViewService viewService;
        /// <summary>
        /// Values kept while the site password is switched off, and restored when it is switched
        /// back on.
        /// </summary>
        private string oldPassword;
        private string oldConfirmPassword;
        /// <summary>
        /// Set by every Password assignment, so every reset must clear it after emptying the
        /// fields.
        /// </summary>
        private bool hasChanged;

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "Nonde")]
        public CreateSiteControlViewModel(ISiteService siteService, IViewService viewService)
        {
            this.siteService = siteService;
            this.viewService = viewService;

            // This goes through the setter's else branch, which assigns the still-null oldPassword
            // to Password and so leaves hasChanged true after construction.
            this.UseSitePassword = true;

            // The password rule is paired with hasChanged and the confirmation rule with
            // UseSitePassword; the site-name rule has no such condition.
            this.RegisterValidators(() => this.Password, () => this.hasChanged, new PasswordValidationRule(Properties.Resources.CreateSite_EmptyPassword));
            this.RegisterValidators(() => this.ConfirmPassword, () => this.UseSitePassword,  new ConfirmPasswordValidationRule(() => this.Password));
            this.RegisterValidators(() => this.SiteName, new SiteNameValidationRule(siteService));
        }

        public override HelpId HelpId => HelpId.CreateSite;

        /// <summary>
        /// Every active validator must pass; with a site password the password must also be set.
        /// </summary>
        public override bool CanNavigateToNext => (!this.UseSitePassword || this.hasChanged) && this.Validate();

        public string SiteName
        {
            get => this.Get<string>();
            set
            {
                this.Set(value);
            }
        }

        public bool UseSitePassword
        {
            get => this.Get<bool>();
            set
            {
                this.Set(value);
                // Order matters: the Password assignment below sets hasChanged, so hasChanged is
                // cleared only after both fields are emptied.
                if (!value)
                {
                    this.oldPassword = this.Password;
                    this.oldConfirmPassword = this.ConfirmPassword;
                    this.Password = string.Empty;
                    this.ConfirmPassword = string.Empty;
                    this.hasChanged = false;
                }
                else
                {
                    // Restoring through the Password setter marks hasChanged true again, even when
                    // the stored value is null or empty.
                    this.Password = this.oldPassword;
                    this.ConfirmPassword = this.oldConfirmPassword;
                }

                this.NotifyAllPropertiesChanged();
            }
        }

        public string Password
        {
            get => this.Get<string>();
            set
            {
                this.hasChanged = true;
                this.Set(value);
                this.NotifyAllPropertiesChanged();
            }
        }

        public string ConfirmPassword
        {
            get => this.Get<string>();
            set
            {
                this.Set(value);
                this.NotifyAllPropertiesChanged();
            }
        }

        public PasswordStrength PasswordStrength
        {
            get => this.Get<PasswordStrength>();
            set
            {
                this.Set(value);
                this.NotifyAllPropertiesChanged();
            }
        }

        public override bool OnNavigatingToNext()
        {
            // Example: if the typed password is the default device password, a warning is shown
            // and false is returned.
            if (this.Password == DefaultCredentials.DefaultAxisPassword)
            {
                this.viewService.ShowMessageBox(
                                    this,
                                    Regex.Unescape(Properties.Resources.DefaultPasswordCantCreate_Message),
                                    Properties.Resources.DefaultPasswordCantCreate_Title,
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Warning);
                return false;
            }

            return true;
        }

        public override void ApplyConfigurationResult(ConfigurationResult configurationResult, WizardDirection direction)
        {
            // Going back keeps the entered values; any other direction starts the page afresh.
            if (direction == WizardDirection.Backwards)
            {
                return;
            }

            this.SiteName = this.siteService.SuggestNewSiteName(null);
            this.Password = string.Empty;
            this.ConfirmPassword = string.Empty;
            // Cleared last because the Password assignment above sets it.
            this.hasChanged = false;
        }

        public override void AppendConfigurationResult(ConfigurationResult configurationResult)
        {
            // An empty or whitespace-only password, including the one left when UseSitePassword is
            // off, is flagged and replaced by the default device password.
            configurationResult.IsDefaultPasswordUsed = string.IsNullOrWhiteSpace(this.Password);
            configurationResult.Password = configurationResult.IsDefaultPasswordUsed ? DefaultCredentials.DefaultAxisPassword : this.Password;
            configurationResult.SiteName = this.SiteName;
        }

        public override void OnLoaded()
        {
            base.OnLoaded();
            // A name kept from an earlier visit may have become empty or taken; in that case it is
            // replaced by a fresh suggestion.
            if (!this.IsValid(() => this.SiteName))
            {
                this.SiteName = this.siteService.SuggestNewSiteName(null);
            }
        }
    }
}
