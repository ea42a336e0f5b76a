/*
 * Access levels: Unknown comes first, so it is the default value, followed by Viewer, Operator and
 * Administrator.
 */
namespace CameraCompanion.Sites.Access.User {
    public enum UserAccessLevel { Unknown, Viewer, Operator, Administrator }
}
