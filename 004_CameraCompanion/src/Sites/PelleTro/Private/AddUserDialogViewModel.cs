/*
 * Backs the dialog for inviting a user by email with a chosen access level. The email is checked
 * by the injected validator, both as a registered rule on InviteEmail and again when OK is
 * pressed. On a valid OK, the email is looked up among the known contacts so an existing user's
 * pending state, hid and names go into UserToAdd; an unknown email becomes a pending user with
 * empty hid and names.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Axis.UI.Mvvm;
using Axis.UI.Mvvm.Validation;
using CameraCompanion.NorraRia.Users;
using CameraCompanion.Common.UI.ValidationRules;
using CameraCompanion.Sites.Access.User;
using JetBrains.Annotations;
using Common.Help;

namespace CameraCompanion.Sites.PelleTro.Private
{
    internal class AddUserDialogViewModel : HelpEnabledDialogViewModelBase, IAddUserDialogViewModel
    {
        private readonly IEmailValidator emailValidator;

        public AddUserDialogViewModel([NotNull] IEnumerable<NorraRiaUser> contacts, IEmailValidator emailValidator, IHelpService helpService)
            : base(HelpId.AddUserDialogView, helpService)
        {
            this.emailValidator = emailValidator;
            // Copied into a list so lookups use the contacts as they were when the dialog was
            // made.
            Contacts = contacts.ToList();
            SelectedAccessLevel = UserAccessLevel.Viewer;
            RegisterValidators(() => InviteEmail, new IValidationRule[] { emailValidator });
        }

        public IReadOnlyList<NorraRiaUser> Contacts { get; }

        public string InviteEmail
        {
            get => Get<string>();
            set => Set(value);
        }

        /// <summary>
        /// Builds a new list on each read: every enum value except Unknown.
        /// </summary>
        public static IList<UserAccessLevel> AccessLevels => System.Enum.GetValues(typeof(UserAccessLevel)).Cast<UserAccessLevel>().Where(u => u != UserAccessLevel.Unknown).ToList();

        public UserAccessLevel SelectedAccessLevel
        {
            get => Get<UserAccessLevel>();
            set => Set(value);
        }

        /// <summary>
        ///     Gets or sets information about the user to add.
        /// </summary>
        [CanBeNull]
        public AddNorraRiaUserInfo UserToAdd
        {
            get => Get<AddNorraRiaUserInfo>();
            set => Set(value);
        }

        protected override bool OnOk()
        {
            // UserToAdd is set only for a valid email; otherwise it keeps its earlier value, null
            // on first use.
            if (emailValidator.Validate(InviteEmail))
            {
                UserToAdd = BuildNorraRiaUser(InviteEmail);
            }

            // The same check's result is handed back to the base class as the OK outcome.
            return emailValidator.Validate(InviteEmail);
        }

        [NotNull]
        private AddNorraRiaUserInfo BuildNorraRiaUser(string email)
        {
            // Check if is existing user, as the user to add along with first and lastname and pending status needs to be populated.
            NorraRiaUser existingUser = Contacts.FirstOrDefault(c => IsEqualEmails(c.Email, email));

            // Without a matching contact, IsPending is true and hid and names are empty strings. A
            // match copies its pending state, hid and names.
            return new AddNorraRiaUserInfo(email, SelectedAccessLevel, existingUser?.IsPending ?? true, existingUser?.Hid ?? string.Empty, existingUser?.FirstName ?? string.Empty, existingUser?.LastName ?? string.Empty);
        }

        private static bool IsEqualEmails(string emailA, string emailB) => emailA.Equals(emailB, System.StringComparison.OrdinalIgnoreCase);
    }
}
