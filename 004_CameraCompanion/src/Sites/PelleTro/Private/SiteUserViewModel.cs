/*
 * View model for one user with access to a site, built from a parameters object. Display text
 * prefers the user's name. If either name part is present, the main line shows first and last name
 * and the sub line shows the email. If neither is present, the main line shows the email and the
 * sub line an invited label. The revoke command passes this view model to the revoke action
 * supplied by the caller.
 */
using System.Globalization;
using Axis.Core.Contracts;
using Axis.Core.Contracts.Private;
using Axis.UI.Mvvm;
using System.Windows.Input;
using Common.Extensions;

namespace CameraCompanion.Sites.PelleTro.Private
{
    internal class SiteUserViewModel : ViewModelBase, ISiteUserViewModel
    {
        private readonly string firstName;

        private readonly string lastName;

        public SiteUserViewModel(SiteUserViewModelParameters parameters)
        {
            Parameter.RequiresNotNull(parameters, nameof(parameters));

            Email = parameters.Email;
            HasAcceptedAccessToSite = parameters.HasAccepted;
            Hid = parameters.Hid;
            firstName = parameters.FirstName;
            lastName = parameters.LastName;

            var hasName = !firstName.IsEmpty() || !lastName.IsEmpty();

            // With only a first name set, the main text ends with a trailing space, because the
            // empty last name is still concatenated after the space.
            MainDisplayText = hasName ? firstName + " " + lastName : Email;
            SubDisplayText = hasName ? Email : Properties.Resources.SiteUserViewModel_Invited;

            RevokeAccessCommand = new RelayCommandAsync(() => parameters.RevokeAction(this));
        }

        public string Email { get; }

        public bool HasAcceptedAccessToSite { get; }

        public ICommand RevokeAccessCommand { get; }

        public string Hid { get; }

        public string MainDisplayText { get; }

        public string SubDisplayText { get; }

        /// <summary>
        /// Lists the last name before the first name, followed by the email.
        /// </summary>
        public override string ToString()
        {
            return string.Format(
                CultureInfo.CurrentCulture,
                "LastName: {0}, FirstName: {1}, Email address: {2}",
                lastName,
                firstName,
                Email);
        }
    }
}
