/*
 * Read-only view of one collaborator: email, pending flag, Hid, access level and two display
 * texts, plus a command for revoking access.
 */
using System.Windows.Input;
using CameraCompanion.Sites.Access.User;

namespace CameraCompanion.Sites.PelleTro.Private
{
    internal interface ICollaboratorViewModel
    {
        string Email { get; }
        bool IsPending { get; }
        ICommand RevokeAccessCommand { get; }
        string Hid { get; }
        string MainDisplayText { get; }
        string SubDisplayText { get; }
        UserAccessLevel AccessLevel { get; }
    }
}
