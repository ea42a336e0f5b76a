/*
 * Declares starting a session with an access level and a password, optionally saved, and ending
 * it.
 */
using CameraCompanion.Sites.Access.User;

namespace CameraCompanion.Sites {
    public interface ISiteSession {
        bool IsLoggedIn { get; }
        void StartSession(UserAccessLevel userAccessLevel, string password, bool savePassword);
        void EndSession();
    }
}
