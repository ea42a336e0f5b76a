/*
 * Holds the fixed camera viewer account name as a read-only string setting used when managing
 * camera users.
 */
using CameraCompanion.Sites.Access.User.Private.CameraUsers;
using Common.Settings;

namespace CameraCompanion.Settings
{
    internal class CameraViewerUserName : ApplicationReadOnlySetting<string>, IViewerUserNameSetting
    {
        public CameraViewerUserName()
            : base("ACCViewer")
        {
        }
    }
}
