using Common.Settings;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.UserOperations.Private
{
    /// <summary>
    /// Name of the admin account the program puts on recorders.
    /// </summary>
    internal class NvrAdminUserSetting : ApplicationSetting<string>, INvrAdminUserSetting
    {
        public NvrAdminUserSetting()
            : base("admin")
        {
        }
    }
}
