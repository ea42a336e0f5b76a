/*
 * Gathers the user fields a collaborator view model needs, taken from either an existing
 * Collaborator or an AddNorraRiaUserInfo, together with the callback for revoking that user's
 * access. Both constructors reject a null source or a null callback through
 * Parameter.RequiresNotNull before copying any values. After construction, only AccessLevel can
 * change.
 */
namespace CameraCompanion.Sites.PelleTro.Private
{
    using System;
    using System.Threading.Tasks;
    using NorraRia.Users;
    using Axis.Core.Contracts;
    using Axis.UI.Mvvm;
    using Sites.Access.User;

    internal class CollaboratorViewModelParameters
    {
        public CollaboratorViewModelParameters(Collaborator collaborator, Func<ICollaboratorViewModel, Task> revokeAction)
        {
            Parameter.RequiresNotNull(collaborator);
            Parameter.RequiresNotNull(revokeAction);

            Email = collaborator.Email;
            Hid = collaborator.Hid;
            IsPending = collaborator.IsPending;
            FirstName = collaborator.FirstName;
            LastName = collaborator.LastName;
            AccessLevel = collaborator.AccessLevel;

            RevokeAction = revokeAction;
        }

        /// <summary>
        /// Used when a user is being added through the dialog; the fields copied match those of the
        /// Collaborator constructor.
        /// </summary>
        public CollaboratorViewModelParameters(AddNorraRiaUserInfo addNorraRiaUserInfo, Func<ICollaboratorViewModel, Task> revokeAction)
        {
            Parameter.RequiresNotNull(addNorraRiaUserInfo);
            Parameter.RequiresNotNull(revokeAction);

            Email = addNorraRiaUserInfo.Email;
            Hid = addNorraRiaUserInfo.Hid;
            IsPending = addNorraRiaUserInfo.IsPending;
            FirstName = addNorraRiaUserInfo.FirstName;
            LastName = addNorraRiaUserInfo.LastName;
            AccessLevel = addNorraRiaUserInfo.AccessLevel;
            RevokeAction = revokeAction;
        }

        public string Email { get; }

        public string Hid { get; }

        public bool IsPending { get; }

        public string FirstName { get; }

        public string LastName { get; }

        /// <summary>
        /// In PelleTroViewModel this is always its RevokeUserAsync method, which takes the view
        /// model to remove.
        /// </summary>
        public Func<ICollaboratorViewModel, Task> RevokeAction { get; }

        /// <summary>
        /// Unlike the other values, this one has a setter and can be changed after construction.
        /// </summary>
        public UserAccessLevel AccessLevel { get; set; }
    }
}
