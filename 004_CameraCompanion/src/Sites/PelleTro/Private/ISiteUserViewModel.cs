/*
 * Describes a site user entry: its email, its Hid, whether access to the site was accepted, main
 * and sub display texts, and a command that revokes access.
 */
using System.Windows.Input;

namespace CameraCompanion.Sites.PelleTro.Private
{
    internal interface ISiteUserViewModel
    {
        string Email { get; }
        bool HasAcceptedAccessToSite { get; }
        ICommand RevokeAccessCommand { get; }
        string Hid { get; }
        string MainDisplayText { get; }
        string SubDisplayText { get; }
    }
}
