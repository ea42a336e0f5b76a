/*
 * Declares the current user's access level and name; the setter takes only the level.
 */
namespace CameraCompanion.Sites.Access.User {
    public interface ICurrentUserService {
        UserAccessLevel CurrentUserAccessLevel { get; }
        string CurrentUserName { get; }
        void SetCurrentUser(UserAccessLevel userAccessLevel);
    }
}
