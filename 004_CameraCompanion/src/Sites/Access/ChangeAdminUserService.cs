/*
 * Makes sure a device has an administrator account under the configured name with the given
 * password. It also sets the built-in root account to the same password when root still accepts
 * the default or the current credentials. The device's users are listed first. If the configured
 * admin already exists, the existing passwords are updated. Otherwise the admin is added, and root
 * is updated only when the device's current password equals the default. The root check relies on
 * the credentials verifier throwing, and any VapixException it throws is turned into false, so
 * root is left unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras.AddCameras;
using CameraCompanion.Devices.Credentials;
using Common.Settings;
using AssemblyResources = CameraCompanion.Properties.Resources;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.Users;

namespace CameraCompanion.Sites.Access
{
    // this service install admin user on respective VapixDevice.
    // It also update root password if allowed and no proper admin user was found
    internal class ChangeAdminUserService : IChangeAdminUserService
    {
        private readonly IUsersClient usersClient;
        private readonly ICredentialsVerifier credentialsVerifier;
        private readonly IAdminUserNameSetting adminUserNameSetting;

        public ChangeAdminUserService(IUsersClient usersClient, ICredentialsVerifier credentialsVerifier, IAdminUserNameSetting adminUserNameSetting)
        {
            this.usersClient = usersClient;
            this.credentialsVerifier = credentialsVerifier;
            this.adminUserNameSetting = adminUserNameSetting;
        }

        public async Task InstallAdminUserAsync(VapixDevice vapixDevice, string password, CancellationToken ct)
        {
            // Only this listing call observes ct, because the later add and update calls pass
            // CancellationToken.None and cannot be cancelled once listing has finished.
            var result = await usersClient.ListAllUsersAsync(vapixDevice, ct);
            if (IsAccAdminUserPresent(result))
            {
                Log.Info("Admin user exists");
                await UpdateAccAdminAndRootAsync(vapixDevice, password);
                return;
            }

            Log.Info("Using root, add acc admin first");

            await AddAdminUserAsync(vapixDevice, password);

            // The flag is false here because the admin was only just added, so the check reduces
            // to comparing the device's current password with the default.
            if (await ShouldUpdateRootPasswordAsync(vapixDevice, false))
            {
                Log.Info("Also update root user");
                await UpdateRootUserAsync(vapixDevice, password);
            }

        }

        private async Task AddAdminUserAsync(VapixDevice device, string password)
        {
            Log.Info("Creating admin user");
            // The new account goes into the Administrators group and uses the default admin
            // comment.
            var user = new User(adminUserNameSetting.Value,
                    UserGroup.Administrators, true,
                    password, Password.DefaultCredentials.AdminUserComment);
            await usersClient.AddUserAsync(device, user, CancellationToken.None);
        }

        private async Task UpdateAccAdminAndRootAsync(VapixDevice device, string password)
        {
            Log.Info("ACC admin user exist");

            if (await ShouldUpdateRootPasswordAsync(device, true))
            {
                // The account that device.Credentials names is updated second, after the other
                // account, in both branches.
                if (IsUsingRootUser(device))
                {
                    await UpdateAccAdminAsync(device, password);
                    await UpdateRootUserAsync(device, password);
                    return;
                }
                await UpdateRootUserAsync(device, password);
                await UpdateAccAdminAsync(device, password);
                return;
            }

            //means that the password is not the default, the root user has some valid password, we should only the admin user
            await UpdateUserAsync(device, adminUserNameSetting.Value, password);
        }

        private async Task<bool> ShouldUpdateRootPasswordAsync(VapixDevice device, bool accAdminExist)
        {
            if (!accAdminExist)
            {
                // This is a plain string comparison and makes no call to the device.
                return device.Credentials.Password == Password.DefaultCredentials.DefaultAxisPassword;
            }
            // If the device connects as the configured admin with password P, the candidates are
            // root with the default password and root with P. If it connects as root, the second
            // candidate is the admin name with P.
            var user = IsUsingAccAdmin(device) ? Password.DefaultCredentials.AxisUserName : adminUserNameSetting.Value;
            var list = new List<NetworkCredential>
            {
                CreateDefaultRootCredentials(),
                new NetworkCredential(user, device.Credentials.Password),
            };

            try
            {
                // The verifier succeeds when any candidate in the list works, and any exception
                // other than VapixException propagates to the caller of InstallAdminUserAsync.
                await credentialsVerifier.GetCorrectAdminCredentialsAsync(device.Address, device.Port,
                    device.SecurityMode, list, CancellationToken.None);
            }
            catch (VapixException e)
            {
                if (e is InvalidCredentialsException) //expected
                {
                    Log.Info("No valid password for root user");
                }
                else
                {
                    Log.Warn($"Error checking credentials, {e}");
                }
                return false;
            }
            return true; // root can be used
        }

        private Task UpdateAccAdminAsync(VapixDevice device, string password)
        {
            return usersClient.UpdatePasswordAsync(device, adminUserNameSetting.Value, password, CancellationToken.None);
        }

        private static bool IsUsingRootUser(VapixDevice device)
        {
            return device.Credentials.UserName == Password.DefaultCredentials.AxisUserName;
        }

        private bool IsUsingAccAdmin(VapixDevice device)
        {
            return device.Credentials.UserName == adminUserNameSetting.Value;
        }

        private static NetworkCredential CreateDefaultRootCredentials()
        {
            return new NetworkCredential(Password.DefaultCredentials.AxisUserName, Password.DefaultCredentials.DefaultAxisPassword);
        }

        private Task UpdateRootUserAsync(VapixDevice device, string password)
        {
            return UpdateUserAsync(device, Password.DefaultCredentials.AxisUserName, password);
        }

        private Task UpdateUserAsync(VapixDevice device, string username, string password)
        {
            return usersClient.UpdatePasswordAsync(device, username, password, CancellationToken.None);
        }

        private bool IsAccAdminUserPresent(IEnumerable<User> result)
        {
            // string.Equals is ordinal and case-sensitive, so an existing user whose name differs
            // only in letter case is not counted as the configured admin.
            return result.Any(user => adminUserNameSetting.Value.Equals(user.Name));
        }

    }
}
