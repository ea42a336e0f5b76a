/*
 * Holds the fixed camera operator account name as a read-only string setting used when managing
 * camera users.
 */
using CameraCompanion.Sites.Access.User.Private.CameraUsers;
using Common.Settings;

namespace CameraCompanion.Settings
{
    internal class CameraOperatorUserName : ApplicationReadOnlySetting<string>, IOperatorUserNameSetting
    {
        public CameraOperatorUserName()
            : base("ACCOperator")
        {
        }
    }
}
