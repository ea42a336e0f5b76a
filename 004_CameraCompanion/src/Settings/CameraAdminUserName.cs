/*
 * Supplies the fixed camera administrator account name as one read-only string setting that five
 * consumers reach through their own interfaces: configuration, camera adding, camera user access,
 * the install-cameras step and recorder user operations.
 */
using CameraCompanion.Cameras.AddCameras;
using CameraCompanion.Configuration;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.UserOperations;
using CameraCompanion.Sites.Access.User.Private.CameraUsers;
using CameraCompanion.SetupWizard.InstallCameras.Private;
using Common.Settings;

namespace CameraCompanion.Settings
{
    /// <summary>
    /// Three of these interfaces share the simple name IAdminUserNameSetting, so each is written
    /// fully qualified to keep them apart.
    /// </summary>
    internal class CameraAdminUserName :
        ApplicationReadOnlySetting<string>,
        CameraCompanion.Configuration.IAdminUserNameSetting,
        CameraCompanion.Cameras.AddCameras.IAdminUserNameSetting,
        CameraCompanion.Sites.Access.User.Private.CameraUsers.IAdminUserNameSetting,
        CameraCompanion.SetupWizard.InstallCameras.Private.IAdminUserNameSetting,
        CameraCompanion.Devices.Storage.NetworkStorage.Nvr.UserOperations.INvrAdminUserSetting
    {
        public CameraAdminUserName() : base("ACCAdmin")
        {
        }
    }
}
