/*
 * View model for a dialog that accepts only an entry equal to the password service's current
 * password. A mismatch message starts hidden and is shown when OK is pressed with a wrong entry.
 * OnOk returns whether the entry matched.
 */
using CameraCompanion.Sites.Access.Password;
using Common.Help;
using System.Windows;

namespace CameraCompanion.Sites.Access.Workspace
{
    internal class EnterPasswordDialogViewModel : HelpEnabledDialogViewModelBase, IEnterPasswordDialogViewModel
    {
        private readonly IPasswordService passwordService;

        public EnterPasswordDialogViewModel(IPasswordService passwordService, IHelpService helpService) : base(HelpId.Workspace_Dialog_Password_Basic, helpService)
        {
            this.passwordService = passwordService;
            MessageVisibility = Visibility.Hidden;
        }

        public string EnteredPassword
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public Visibility MessageVisibility
        {
            get { return Get<Visibility>(); }
            set { Set(value); }
        }

        protected override bool OnOk()
        {
            // Ordinal string equality, so a null or empty entry matches only an identical stored
            // value.
            var valid = passwordService.Password == EnteredPassword;
            if (!valid)
            {
                // Nothing here hides the message again, so after one failure it stays visible for
                // later attempts.
                MessageVisibility = Visibility.Visible;
            }
            return valid;
        }
    }
}
