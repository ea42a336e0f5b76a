/*
 * Manages user accounts on a camera by converting a Device into a VapixDevice with the injected
 * converter and passing the call to the users client. The address-based AddDefaultRootUserAsync
 * overload instead builds the VapixDevice synchronously from an address, a credential and a
 * security mode, so it needs no Device. The credential-based AddUserAsync builds the Vapix User
 * itself, and the Device-based AddDefaultRootUserAsync reuses it with the default name and
 * password. Exceptions from the client are not caught here.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Vapix;
using Axis.Vapix.Users;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Sites.Access.Password;
using User = Axis.Vapix.Users.User;
using System.Net;

namespace CameraCompanion.Wrappers.Vapix.Users.Private
{
	internal class UsersClientWrapper : IUsersClientWrapper
	{
		private readonly IUsersClient usersClient;
		private readonly IToVapixDeviceConverter toVapixDeviceConverter;

		public UsersClientWrapper(IUsersClient usersClient, IToVapixDeviceConverter toVapixDeviceConverter)
		{
			this.usersClient = usersClient;
			this.toVapixDeviceConverter = toVapixDeviceConverter;
		}

		public async Task<IList<User>> ListAllUsersAsync(Device device, CancellationToken ct)
		{
			Parameter.RequiresNotNull(device, nameof(device));

			var vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);
			return await this.usersClient.ListAllUsersAsync(vapixDevice, ct).ConfigureAwait(false);
		}

		public async Task AddUserAsync(Device device, User newUser, CancellationToken ct)
		{
			Parameter.RequiresNotNull(device, nameof(device));

			var vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);
			// newUser is passed on without a null check, and the trailing flag is true here, while
			// both methods that build their own User pass false.
			await this.usersClient.AddUserAsync(vapixDevice, newUser, ct, true).ConfigureAwait(false);
		}

		public async Task AddUserAsync(Device device, NetworkCredential userCredential, UserGroup userGroup, CancellationToken ct, PrimaryUserGroup primaryUserGroup = PrimaryUserGroup.Users)
		{
			Parameter.RequiresNotNull(device, nameof(device));
			Parameter.RequiresNotNull(userCredential, nameof(userCredential));

			VapixDevice vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);
			// The account takes its name and password from the credential. primaryUserGroup
			// defaults to Users when the caller omits it.
			var user = new User(userCredential.UserName, userGroup, true, userCredential.Password, null, primaryUserGroup);
			await this.usersClient.AddUserAsync(vapixDevice, user, ct, false).ConfigureAwait(false);
		}

		public async Task AddDefaultRootUserAsync(Device device, CancellationToken ct)
		{
			// Goes through the credential overload, so that overload's device and credential null
			// checks apply. The account is placed in the Root group with Admin as its primary
			// group.
			await AddUserAsync(device, new NetworkCredential(DefaultCredentials.AxisUserName, DefaultCredentials.DefaultAxisPassword), UserGroup.Root, ct, PrimaryUserGroup.Admin);
		}

		public async Task AddDefaultRootUserAsync(string address, SecurityMode.SecurityModeInfo securityModeInfo, NetworkCredential networkCredential, CancellationToken ct)
		{
			// Unlike the other methods, nothing is checked up front here. The same credential both
			// builds the device connection and supplies the new root user's name and password.
			VapixDevice vapixDevice = this.toVapixDeviceConverter.ToVapixDevice(address, networkCredential, securityModeInfo);
			var user = new User(networkCredential.UserName, UserGroup.Root, true, networkCredential.Password, null, PrimaryUserGroup.Admin);
			await this.usersClient.AddUserAsync(vapixDevice, user, ct, false).ConfigureAwait(false);
		}

		public async Task UpdatePasswordAsync(Device device, string userName, string password, CancellationToken ct)
		{
			Parameter.RequiresNotNull(device, nameof(device));
			Parameter.RequiresNotNullOrWhiteSpace(userName, nameof(userName));
			// Empty and whitespace-only values are rejected as well as null, before the device is
			// converted.
			Parameter.RequiresNotNullOrWhiteSpace(password, nameof(password));

			var vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);
			await this.usersClient.UpdatePasswordAsync(vapixDevice, userName, password, ct).ConfigureAwait(false);
		}
		
		public async Task UpdateUserAsync(Device device, User user, CancellationToken ct)
		{
			Parameter.RequiresNotNull(device, nameof(device));
			Parameter.RequiresNotNull(user, nameof(user));

			var vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);
			await this.usersClient.UpdateUserAsync(vapixDevice, user, ct).ConfigureAwait(false);
		}

		public async Task RemoveUserAsync(Device device, string userName, CancellationToken ct)
		{
			Parameter.RequiresNotNull(device, nameof(device));
			// The user name must contain non-whitespace text, so an empty name is rejected before
			// any request reaches the device.
			Parameter.RequiresNotNullOrWhiteSpace(userName, nameof(userName));

			var vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);
			await this.usersClient.RemoveUserAsync(vapixDevice, userName, ct).ConfigureAwait(false);
		}
	}
}
