/*
 * Carries what a site user view model needs: Email, Hid, the acceptance flag and both names, read
 * once from a user record, plus the asynchronous action run on revoke. Both constructor arguments
 * must be non-null. Later changes to the user object are not reflected here.
 */
using System;
using Axis.Core.Contracts;
using Axis.Core.Contracts.Private;
using System.Threading.Tasks;

namespace CameraCompanion.Sites.PelleTro.Private
{
    internal class SiteUserViewModelParameters
    {
        public SiteUserViewModelParameters(CameraCompanion.NorraRia.Users.NorraRiaUser norraRiaUser, Func<ISiteUserViewModel, Task> revokeAction)
        {
            Parameter.RequiresNotNull(norraRiaUser, nameof(norraRiaUser));
            Parameter.RequiresNotNull(revokeAction, nameof(revokeAction));

            Email = norraRiaUser.Email;
            Hid = norraRiaUser.Hid;
            HasAccepted = norraRiaUser.HasAccepted;
            FirstName = norraRiaUser.FirstName;
            LastName = norraRiaUser.LastName;
            RevokeAction = revokeAction;
        }

        public string Email { get; }

        public string Hid { get; }

        public bool HasAccepted { get; }

        public string FirstName { get; }

        public string LastName { get; }

        public Func<ISiteUserViewModel, Task> RevokeAction { get; }
    }
}
