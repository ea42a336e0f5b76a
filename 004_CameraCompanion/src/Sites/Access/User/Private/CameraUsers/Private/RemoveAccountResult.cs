/*
 * Outcomes of removing an account, with a missing user kept apart from a failure.
 */
namespace CameraCompanion.Sites.Access.User.Private.CameraUsers.Private {
    internal enum RemoveAccountResult { Succeeded, Failed, NoSuchUser }
}
