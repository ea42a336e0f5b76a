/*
 * Manages two camera accounts on a single device through the VAPIX user and parameter clients: an
 * operator and a viewer, whose names come from settings. Reading state lists the device's users
 * once and checks each account for existence, PTZ access and whether it still accepts the default
 * password. Adding or updating first looks the user up and then chooses between add and update.
 * Removal looks the user up and removes it only if present. Every public path catches
 * VapixException, logs a warning and returns an error value instead of throwing, so callers
 * running many devices in parallel get one outcome per device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.Users;
using CameraCompanion.Devices;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Wrappers.Vapix.Param;
using CameraCompanion.Wrappers.Vapix.Users;
using Common.Settings;
using VapixUser = Axis.Vapix.Users.User;

namespace CameraCompanion.Sites.Access.User.Private.CameraUsers.Private
{
   internal class AccountService : IAccountService
   {
      private readonly IUsersClientWrapper usersClientWrapper;
      private readonly IOperatorUserNameSetting operatorUserName;
      private readonly IViewerUserNameSetting viewerUserName;
      private readonly IParamClientWrapper paramClientWrapper;
      private readonly IConnectionInfoProvider connectionInfoProvider;

      public AccountService(
         IUsersClientWrapper usersClientWrapper,
         IOperatorUserNameSetting operatorUserName,
         IViewerUserNameSetting viewerUserName,
         IParamClientWrapper paramClientWrapper,
         IConnectionInfoProvider connectionInfoProvider)
      {
         this.usersClientWrapper = usersClientWrapper;
         this.operatorUserName = operatorUserName;
         this.viewerUserName = viewerUserName;
         this.paramClientWrapper = paramClientWrapper;
         this.connectionInfoProvider = connectionInfoProvider;
      }

      public async Task<AccountStatesResult> GetAccountStatesAsync(Device device)
      {
         try
         {
            // Connection info is built once and shared by both password probes. The user list is
            // also fetched once and searched for both names, so only the probes send further
            // requests.
            var connectionInfo = await connectionInfoProvider.CreateAsync(device);
            var users = await usersClientWrapper.ListAllUsersAsync(device, System.Threading.CancellationToken.None);
            var operatorAccountInfo = await CreateAccountInfoAsync(connectionInfo, operatorUserName.Value, users);
            var viewerAccountInfo = await CreateAccountInfoAsync(connectionInfo, viewerUserName.Value, users);

            return new AccountStatesResult(operatorAccountInfo, viewerAccountInfo);
         }
         catch (VapixException exception)
         {
            Log.Warn($"Could not get user accounts for device: {device}, Error: {exception.Message}");
            // In the error case the result carries no account info. A VapixException from listing
            // users marks the whole device as failed. Probe failures are caught inside
            // HasPasswordAsync instead.
            return new AccountStatesResult(true);
         }
      }

      public Task<bool> AddOrUpdateOperatorAccountAsync(Device device, string newPassword, bool hasPtzAccess)
      {
         // Operators go into the Operator group and viewers into the User group, and each gets a
         // fixed comment from DefaultCredentials.
         return SetUserAccountAsync(device, operatorUserName.Value, Axis.Vapix.UserGroup.Operator, newPassword, hasPtzAccess,
                                    DefaultCredentials.OperatorUserComment);
      }

      public Task<bool> AddOrUpdateViewerAccountAsync(Device device, string newPassword, bool hasPtzAccess)
      {
         return SetUserAccountAsync(device, viewerUserName.Value, Axis.Vapix.UserGroup.User, newPassword, hasPtzAccess,
                                    DefaultCredentials.ViewerUserComment);
      }

      public Dictionary<Device, Task<RemoveAccountResult>> RemoveOperatorAccounts(IEnumerable<Device> devices)
      {
         return RemoveUserAccounts(devices, device => RemoveUserAccountAsync(device, operatorUserName.Value));
      }

      public Dictionary<Device, Task<RemoveAccountResult>> RemoveViewerAccounts(IEnumerable<Device> devices)
      {
         return RemoveUserAccounts(devices, device => RemoveUserAccountAsync(device, viewerUserName.Value));
      }

      private static Dictionary<Device, Task<RemoveAccountResult>> RemoveUserAccounts(
         IEnumerable<Device> devices, Func<Device, Task<RemoveAccountResult>> removeUserDelegate)
      {
         // ToDictionary invokes the delegate for each device as it enumerates, so every removal
         // starts at once and they run concurrently. The dictionary holds running tasks, not
         // results. Devices that compare equal would make ToDictionary throw.
         return devices.ToDictionary(device => device, removeUserDelegate);
      }

      private async Task<bool> SetUserAccountAsync(Device device, string userName, Axis.Vapix.UserGroup userGroup, string newPassword,
                                                   bool hasPtzAccess, string userComment)
      {
         // The same user object, carrying the new password, the PTZ flag and
         // PrimaryUserGroup.None, is sent whether the account is added or updated.
         var user = new VapixUser(userName, userGroup, hasPtzAccess, newPassword, userComment, PrimaryUserGroup.None);

         try
         {
            await TrySetUserAccountAsync(device, userName, user);
            return true;
         }
         catch (VapixException exception)
         {
            Log.Warn(
               $"Could not set user account '{userName}' for device: {device}, Error: {exception.Message}");
            return false;
         }
      }

      private async Task TrySetUserAccountAsync(Device device, string userName, VapixUser user)
      {
         // Names are compared with ordinal, case-sensitive equality, so a user that differs only
         // in case counts as absent and an add is attempted.
         bool userExists = (await usersClientWrapper.ListAllUsersAsync(device, System.Threading.CancellationToken.None)).FirstOrDefault(u => u.Name == userName) != null;
         if (!userExists)
         {
            await usersClientWrapper.AddUserAsync(device, user, System.Threading.CancellationToken.None);
            Log.Info($"Added user '{userName}' on device: {device}");
         }
         else
         {
            await usersClientWrapper.UpdateUserAsync(device, user, System.Threading.CancellationToken.None);
            Log.Info($"Updated user '{userName}' on device: {device}");
         }
      }

      private async Task<RemoveAccountResult> RemoveUserAccountAsync(Device device, string username)
      {
         try
         {
            return await TryRemoveUserAccountAsync(device, username);
         }
         catch (VapixException exception)
         {
            Log.Warn($"Could not remove user account '{username}' for device: {device}, Error: {exception.Message}");
            // Only VAPIX errors map to Failed. A missing user comes back from the method below as
            // NoSuchUser, which callers treat as success.
            return RemoveAccountResult.Failed;
         }
      }

      private async Task<RemoveAccountResult> TryRemoveUserAccountAsync(Device device, string username)
      {
         // The user list is fetched fresh for every removal, so it reflects the device at that
         // moment.
         bool userExists = (await usersClientWrapper.ListAllUsersAsync(device, System.Threading.CancellationToken.None)).Any(u => u.Name == username);
         if (userExists)
         {
            await usersClientWrapper.RemoveUserAsync(device, username, System.Threading.CancellationToken.None);
            Log.Info($"Removed user '{username}' on device: {device}");
            return RemoveAccountResult.Succeeded;
         }

         return RemoveAccountResult.NoSuchUser;
      }

      private async Task<AccountInfo> CreateAccountInfoAsync(ConnectionInfo connectionInfo, string userName, IEnumerable<VapixUser> users)
      {
         var user = users.FirstOrDefault(u => u.Name == userName);
         // A missing account is reported as not existing, and no password probe is made for it.
         if (user == null)
            return new AccountInfo(false);

         return new AccountInfo(await HasPasswordAsync(connectionInfo, userName), user.HasPtzAccess);
      }

      private async Task<bool> HasPasswordAsync(ConnectionInfo connectionInfo, string userName)
      {
         // The probe reads one parameter, the serial number, as this user with the default
         // password. Success means the default password still works, so the account counts as
         // having no password of its own. Any VapixException, whatever its cause, is read as
         // having one.
         var credentials = new NetworkCredential(userName, DefaultCredentials.DefaultAxisPassword);
         var parameters = new List<string>
         {
            Axis.Vapix.Parameters.Properties.System.SerialNumber
         };

         try
         {
            await paramClientWrapper.GetParametersAsync(connectionInfo, credentials, Axis.Vapix.UserGroup.User, parameters, System.Threading.CancellationToken.None);
            return false;
         }
         catch (VapixException)
         {
            // having a password will result in VAPIX 401 response -> VapixException
            return true;
         }
      }
   }
}
