/*
 * Sets up and updates accounts on a device through usersClientWrapper.
 * InstallAdminAndUpdateRootUserAsync lists the device's users first. If the admin user named by
 * adminUserNameSetting is there, its password is updated, and root's may be too. If it is not
 * there, the admin user is added, and root is updated only when the device still stores
 * DefaultAxisPassword. With an existing admin, the root decision asks credentialsVerifier whether
 * the default root credentials, or the device's current password under the other account name, are
 * accepted. AddOrUpdateUserAsync is a separate path that updates or adds one named user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.Users;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.AddCameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Credentials;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Wrappers.Vapix.Users;
using Common.Extensions;

namespace CameraCompanion.Sites.Access
{
	internal class DeviceUserAccountService : IDeviceUserAccountService
	{
		private readonly ICredentialsVerifier credentialsVerifier;
		private readonly IAdminUserNameSetting adminUserNameSetting;
		private readonly IUsersClientWrapper usersClientWrapper;
		private readonly IToVapixDeviceConverter toVapixDeviceConverter;

		public DeviceUserAccountService(IUsersClientWrapper usersClientWrapper, ICredentialsVerifier credentialsVerifier, IAdminUserNameSetting adminUserNameSetting, IToVapixDeviceConverter toVapixDeviceConverter)
		{
			this.credentialsVerifier = credentialsVerifier;
			this.adminUserNameSetting = adminUserNameSetting;
			this.usersClientWrapper = usersClientWrapper;
			this.toVapixDeviceConverter = toVapixDeviceConverter;
		}

		/// <summary>
		/// Only the user listing honours ct. The later add and update calls run with
		/// CancellationToken.None, so cancelling after the listing does not stop them.
		/// </summary>
		public async Task InstallAdminAndUpdateRootUserAsync(Device device, string password, CancellationToken ct)
		{
			device.RequiresNotNull();
			password.RequiresNotNullOrWhiteSpace();

			var result = await usersClientWrapper.ListAllUsersAsync(device, ct);
			// Only the admin name decides the path. Returning after the update keeps the admin
			// user from being added a second time.
			if (IsAccAdminUserPresent(result))
			{
				await UpdateAccAdminAndRootAsync(device, password);
				return;
			}

			Log.Info($"Adding ACC Admin user on: {device}");
			await AddAdminUserAsync(device, password);

			// Here root is updated only when the device's stored password equals
			// DefaultAxisPassword, so a device already given a custom root password keeps it.
			if (await ShouldUpdateRootPasswordAsync(device, false))
			{
				Log.Info($"Updating root password on: {device}");
				await UpdateRootUserAsync(device, password);
			}
		}

		public async Task AddOrUpdateUserAsync(Device device, NetworkCredential credentials, UserGroup userGroup, CancellationToken ct)
		{
			device.RequiresNotNull();
			credentials.RequiresNotNull();

			Log.Info($"Adding or updating user {credentials.UserName} on {device}.");

			// The ordinal match is case-sensitive, so a user whose name differs only in casing
			// leads to AddUserAsync rather than a password update.
			if ((await usersClientWrapper.ListAllUsersAsync(device, ct))
				.Any(u => u.Name.Equals(credentials.UserName, StringComparison.Ordinal)))
			{
				Log.Debug($"Updating user {credentials.UserName} on {device}.");
				await usersClientWrapper.UpdatePasswordAsync(device, credentials.UserName, credentials.Password, ct);
			}
			else
			{
				Log.Debug($"Adding user {credentials.UserName} with group {userGroup} on {device}.");
				await usersClientWrapper.AddUserAsync(device, credentials, userGroup, ct, PrimaryUserGroup.Undefined);
			}
		}

		private async Task UpdateAccAdminAndRootAsync(Device device, string password)
		{
			if (await ShouldUpdateRootPasswordAsync(device, true))
			{
				Log.Info($"Updating ACC Admin user and root user on: {device}");

				// If the device logs in as root, the admin password changes first and root second.
				// With any other user name, including the admin name, root goes first. Either way,
				// when the device uses root or the admin account, that account's password is the
				// one changed last.
				if (IsUsingRootUser(device))
				{
					await UpdateAccAdminAsync(device, password);
					await UpdateRootUserAsync(device, password);
				}
				else
				{
					await UpdateRootUserAsync(device, password);
					await UpdateAccAdminAsync(device, password);
				}
			}
			else
			{
				Log.Info($"Updating ACC Admin user on: {device}");
				await UpdateUserAsync(device, adminUserNameSetting.Value, password);
			}
		}

		private async Task AddAdminUserAsync(Device device, string password)
		{
			var accAdmin = new Axis.Vapix.Users.User(adminUserNameSetting.Value, UserGroup.Administrator, true, password, DefaultCredentials.AdminUserComment, PrimaryUserGroup.Undefined);
			await usersClientWrapper.AddUserAsync(device, accAdmin, CancellationToken.None);
		}

		/// <summary>
		/// Without an admin the answer is the plain default-password check. With one, true means
		/// credentialsVerifier returned for one of the two credentials and false means it threw a
		/// VapixException. The returned credentials are discarded, and other exception types
		/// propagate.
		/// </summary>
		private async Task<bool> ShouldUpdateRootPasswordAsync(Device device, bool accAdminExist)
		{
			if (!accAdminExist)
			{
				return ShouldUpdateRootPassword(device);
			}

			// Pairs the device's password with the account it is not logged in as: root when it
			// uses the admin name, otherwise the admin name.
			var accAdminUserName = IsUsingAccAdmin(device) ? DefaultCredentials.AxisUserName : adminUserNameSetting.Value;
			var credentials = new List<NetworkCredential>
			{
				CreateDefaultRootCredentials(),
				new NetworkCredential(accAdminUserName, device.Credentials.Password)
			};

			try
			{
				var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
				await credentialsVerifier.GetCorrectAdminCredentialsAsync(vapixDevice, credentials, CancellationToken.None);
			}
			catch (VapixException e)
			{
				if (e is InvalidCredentialsException)
				{
					Log.Info($"No valid password for root user. {device}");
				}
				else
				{
					Log.Warn($"Error checking credentials, {device}, {e}");
				}
				return false;
			}

			return true;
		}

		private static bool ShouldUpdateRootPassword(Device device)
		{
			return device.Credentials.Password == DefaultCredentials.DefaultAxisPassword;
		}

		private Task UpdateAccAdminAsync(Device device, string password)
		{
			return usersClientWrapper.UpdatePasswordAsync(device, adminUserNameSetting.Value, password, CancellationToken.None);
		}

		private static bool IsUsingRootUser(Device device)
		{
			return device.Credentials.UserName == DefaultCredentials.AxisUserName;
		}

		private bool IsUsingAccAdmin(Device device)
		{
			return device.Credentials.UserName == adminUserNameSetting.Value;
		}

		private static NetworkCredential CreateDefaultRootCredentials()
		{
			return new NetworkCredential(DefaultCredentials.AxisUserName, DefaultCredentials.DefaultAxisPassword);
		}

		private Task UpdateRootUserAsync(Device device, string password)
		{
			return UpdateUserAsync(device, DefaultCredentials.AxisUserName, password);
		}

		private Task UpdateUserAsync(Device device, string username, string password)
		{
			return usersClientWrapper.UpdatePasswordAsync(device, username, password, CancellationToken.None);
		}

		private bool IsAccAdminUserPresent(IEnumerable<Axis.Vapix.Users.User> result)
		{
			// Uses the setting's string Equals, which is ordinal and case-sensitive; a null user
			// name gives false.
			return result.Any(user => adminUserNameSetting.Value.Equals(user.Name));
		}
	}
}
