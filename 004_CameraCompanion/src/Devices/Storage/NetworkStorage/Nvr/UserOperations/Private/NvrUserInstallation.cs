using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Wrappers.Vapix.Nvr.Users;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.UserOperations.Private
{
    internal class NvrUserInstallation : INvrUserInstallation
    {
        private readonly INvrUserClientWrapper nvrUserClientWrapper;
        private readonly INvrAdminUserSetting nvrAdminUserSetting;
        private readonly IPasswordService passwordService;

        public NvrUserInstallation(INvrUserClientWrapper nvrUserClientWrapper, INvrAdminUserSetting nvrAdminUserSetting, IPasswordService passwordService)
        {
            this.nvrUserClientWrapper = nvrUserClientWrapper;
            this.nvrAdminUserSetting = nvrAdminUserSetting;
            this.passwordService = passwordService;
        }

        public Task InstallAdminAndUpdateRootUserAsync(IReadOnlyList<Device> nvrDevices, string sitePassword)
        {
            Parameter.RequiresNotNull(nvrDevices, nameof(nvrDevices));
            return Task.WhenAll(nvrDevices.Select(nvr => InstallAdminAndUpdateRootUserAsync(nvr, sitePassword, CancellationToken.None)));
        }

        public Task InstallAdminAndUpdateRootUserAsync(Device nvrDevice, CancellationToken ct, string newPassword = null)
        {
            return InstallAdminAndUpdateRootUserAsync(nvrDevice, newPassword ?? passwordService.Password, ct);
        }

        /// <summary>
        /// The root user is changed last: the recorder's current credentials may be root's, and
        /// they stop working once its password changes.
        /// </summary>
        public async Task InstallAdminAndUpdateRootUserAsync(Device nvrDevice, string newPassword, CancellationToken ct)
        {
            Parameter.RequiresNotNull(nvrDevice, nameof(nvrDevice));
            Parameter.RequiresNotNullOrWhiteSpace(newPassword, nameof(newPassword));

            IReadOnlyList<string> users = await nvrUserClientWrapper.ListUsersAsync(nvrDevice, ct);
            string adminUserName = nvrAdminUserSetting.Value;
            if (adminUserName != DefaultCredentials.AxisUserName)
            {
                Log.Info($"Setting up the admin user {adminUserName} on {nvrDevice}");
                await CreateOrUpdateAsync(nvrDevice, users, new UserOperations.NvrUser(adminUserName, newPassword), ct);
            }

            await CreateOrUpdateAsync(nvrDevice, users, new UserOperations.NvrUser(DefaultCredentials.AxisUserName, newPassword), ct);
        }

        private Task CreateOrUpdateAsync(Device nvrDevice, IReadOnlyList<string> users, UserOperations.NvrUser user, CancellationToken ct)
        {
            return users.Contains(user.UserName)
                ? nvrUserClientWrapper.UpdateUserAsync(nvrDevice, user, ct)
                : nvrUserClientWrapper.CreateUserAsync(nvrDevice, user, ct);
        }
    }
}
