/*
 * Presents one collaborator of a site: email, pending state, hid and access level, plus two
 * display lines and a command that hands this view model to the revoke action given in the
 * parameters.
 */
using System.Globalization;
using System.Windows.Input;
using Axis.Core.Contracts;
using Axis.UI.Mvvm;
using CameraCompanion.Sites.Access.User;
using Resources = CameraCompanion.Properties.Resources;

namespace CameraCompanion.Sites.PelleTro.Private
{
    internal class CollaboratorViewModel : ViewModelBase, ICollaboratorViewModel
    {
        private readonly string firstName;
        private readonly string lastName;

        public CollaboratorViewModel(CollaboratorViewModelParameters parameters)
        {
            Parameter.RequiresNotNull(parameters);

            Email = parameters.Email;
            IsPending = parameters.IsPending;
            Hid = parameters.Hid;
            AccessLevel = parameters.AccessLevel;
            firstName = parameters.FirstName;
            lastName = parameters.LastName;

            // A name is shown when either part is not empty by IsEmpty. Example: both parts empty
            // gives the email as the main line and the "invited" text below it.
            bool showName = !firstName.IsEmpty() || !lastName.IsEmpty();

            MainDisplayText = showName ? firstName + " " + lastName : Email;
            SubDisplayText = showName ? Email : Resources.NorraRia_Collaborator_Invited;

            // Passes this instance, so the revoke action can tell which collaborator is meant.
            RevokeAccessCommand = new RelayCommandAsync(() => parameters.RevokeAction(this));
        }

        public string Email { get; }

        public bool IsPending { get; }

        public ICommand RevokeAccessCommand { get; }

        public string Hid { get; }

        public UserAccessLevel AccessLevel { get; }

        public string MainDisplayText { get; }

        public string SubDisplayText { get; }

        public override string ToString()
        {
            return string.Format(CultureInfo.CurrentCulture, "LastName: {0}, FirstName: {1}, Email address: {2}", lastName, firstName, Email);
        }
    }
}
