/*
 * View model for the signing dialog. It holds a password and its confirmation, and validates them
 * with EmptyPasswordValidationRule and ConfirmPasswordValidationRule. It also lets the user turn
 * password signing off: doing so stashes and clears both fields, and turning it back on restores
 * any stashed values that are not blank.
 */
namespace CameraCompanion.Recordings.Export.DigitalSignature.Private
{
    using System.Linq.Expressions;
    using global::Common.Help;
    using Axis.UI.Mvvm;
    using Axis.UI.Mvvm.Validation;

    internal class DigitalSignatureDialogViewModel : HelpEnabledDialogViewModelBase, IDigitalSignatureDialogViewModel
    {
        private string oldPassword;
        private string oldConfirmPassword;

        public DigitalSignatureDialogViewModel(IHelpService helpService)
           : base(HelpId.Sign, helpService)
        {
            // This is set before RegisterValidators while both stashes are still null, so password
            // signing starts selected and nothing is restored.
            this.IsSignWithPasswordSelected = true;
            this.RegisterValidators();
        }

        public string Password
        {
            get => this.Get<string>();
            set
            {
                this.Set(value);
                // Every property is re-announced, not just this one, because ConfirmPassword's
                // rule reads Password, and its result can change when either field changes.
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

        public bool IsSignWithPasswordSelected
        {
            get => this.Get<bool>();
            set
            {
                this.Set(value);

                // Example: with both fields holding "abc", deselecting stores "abc" twice and
                // blanks both fields, and selecting again puts "abc" back. A stashed blank value
                // is not restored, so in that case the fields stay empty.
                if (!value)
                {
                    this.oldPassword = this.Password;
                    this.oldConfirmPassword = this.ConfirmPassword;
                    this.Password = string.Empty;
                    this.ConfirmPassword = string.Empty;
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(this.oldPassword))
                    {
                        this.Password = this.oldPassword;
                    }
                    if (!string.IsNullOrWhiteSpace(this.oldConfirmPassword))
                    {
                        this.ConfirmPassword = this.oldConfirmPassword;
                    }
                }
            }
        }

        private void RegisterValidators()
        {
            // Each field is registered with a lambda reading IsSignWithPasswordSelected: Password
            // gets the non-blank check and ConfirmPassword gets the match against the current
            // Password.
            this.RegisterValidators(() => Password,
                () => this.IsSignWithPasswordSelected,
                new EmptyPasswordValidationRule());
            
            this.RegisterValidators(() => ConfirmPassword,
                () => this.IsSignWithPasswordSelected,
                new ConfirmPasswordValidationRule(() => this.Password));
        }
    }
}
