/*
 * Abstract base for device login results: it fixes the access level at construction and leaves
 * each subclass to supply its own TrackName label.
 */
using CameraCompanion.Sites.Access.User;
using Common.Telemetry;

namespace CameraCompanion.LogIn
{
    public abstract class DeviceLogInResultBase : ITrackedItem
    {
        public abstract string TrackName { get; }

        protected DeviceLogInResultBase(UserAccessLevel userAccessLevel)
        {
            UserAccessLevel = userAccessLevel;
        }
        public UserAccessLevel UserAccessLevel { get; }
    }
}
