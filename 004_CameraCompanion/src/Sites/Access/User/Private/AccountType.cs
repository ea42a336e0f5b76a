/*
 * Lists the account types: operator and viewer.
 */
namespace CameraCompanion.Sites.Access.User.Private {
    internal enum AccountType {
        Operator, Viewer
    }
}
