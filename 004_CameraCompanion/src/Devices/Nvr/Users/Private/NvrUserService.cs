/*
 * Manages user accounts on an NVR through one of two client APIs. Each method first asks the API
 * service whether the device offers the "nvr-user" API. If it does, the device is converted to its
 * VAPIX form and the NVR user client is called; otherwise the users client wrapper is called with
 * the device directly. Either call's task is passed through
 * NvrClientCallsWrapper.AwaitNvrRequestAsync. The availability check is repeated on every call, so
 * nothing is remembered between calls.
 */
using Axis.Core.Contracts;
using Axis.Vapix;
using Axis.Vapix.Nvr.Users;
using Axis.Vapix.Users;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Api;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Wrappers.Vapix.Users;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Nvr.Users.Private
{
    internal class NvrUserService : INvrUserService
    {
        private readonly IUserClient nvrUserClient;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;
        private readonly IApiService apiService;
        private readonly IUsersClientWrapper usersClientWrapper;

        public NvrUserService(
            IUserClient nvrUserClient,
            IToVapixDeviceConverter toVapixDeviceConverter,
            IApiService apiService,
            IUsersClientWrapper usersClientWrapper)
        {
            this.nvrUserClient = nvrUserClient;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
            this.apiService = apiService;
            this.usersClientWrapper = usersClientWrapper;
        }

        /// <summary>
        /// Both paths return only user names. The NVR client's list is returned as it is, while the
        /// fallback's user objects are reduced to their Name, so callers get the same shape from
        /// either API.
        /// </summary>
        public async Task<IReadOnlyList<string>> ListUsersAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            // The availability check comes before any conversion, so a device without the nvr-user
            // API is never converted to its VAPIX form.
            if (await this.apiService.IsApiAvailableAsync(device, "nvr-user", ct))
            {
                var vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);
                return await NvrClientCallsWrapper.AwaitNvrRequestAsync(this.nvrUserClient.ListUsersAsync(vapixDevice, ct));
            }

            // Fallback to old API ListUsers
            var allUsers = await NvrClientCallsWrapper.AwaitNvrRequestAsync(this.usersClientWrapper.ListAllUsersAsync(device, ct));

            // Convert result format to previous format
            return allUsers.Select(allUser => allUser.Name).ToList();
        }

        /// <summary>
        /// userGroup and primaryUserGroup reach only the fallback call. The nvr-user path creates
        /// the user from the name and password alone and ignores both groups. When primaryUserGroup
        /// is omitted, it takes its type's default value.
        /// </summary>
        public async Task CreateUserAsync(Device device, NetworkCredential userCredential, UserGroup userGroup, CancellationToken ct, PrimaryUserGroup primaryUserGroup = default(PrimaryUserGroup))
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNull(userCredential, nameof(userCredential));

            if (await this.apiService.IsApiAvailableAsync(device, "nvr-user", ct))
            {
                var vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);
                await NvrClientCallsWrapper.AwaitNvrRequestAsync(this.nvrUserClient.CreateUserAsync(vapixDevice, userCredential.UserName, userCredential.Password, ct));
                return;
            }

            // A new credential is built from the user name and password only, so the domain of the
            // caller's credential is not passed on.
            await NvrClientCallsWrapper.AwaitNvrRequestAsync(usersClientWrapper.AddUserAsync(device, new NetworkCredential(userCredential.UserName, userCredential.Password), userGroup, ct, primaryUserGroup));
        }

        /// <summary>
        /// Sets a new password for an existing user. The fallback path calls UpdatePasswordAsync,
        /// and the nvr-user path sends the name and password to UpdateUserAsync.
        /// </summary>
        public async Task UpdateUserAsync(Device device, NetworkCredential userCredential, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNull(userCredential, nameof(userCredential));

            if (await this.apiService.IsApiAvailableAsync(device, "nvr-user", ct))
            {
                var vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);
                await NvrClientCallsWrapper.AwaitNvrRequestAsync(this.nvrUserClient.UpdateUserAsync(vapixDevice, userCredential.UserName, userCredential.Password, ct));
                return;
            }

            await NvrClientCallsWrapper.AwaitNvrRequestAsync(usersClientWrapper.UpdatePasswordAsync(device, userCredential.UserName, userCredential.Password, ct));
        }

        /// <summary>
        /// Both paths identify the user by name alone, and the name must not be blank.
        /// </summary>
        public async Task DeleteUserAsync(Device device, string userName, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNullOrWhiteSpace(userName, nameof(userName));

            if (await this.apiService.IsApiAvailableAsync(device, "nvr-user", ct))
            {
                var vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);
                await NvrClientCallsWrapper.AwaitNvrRequestAsync(this.nvrUserClient.DeleteUserAsync(vapixDevice, userName, ct));
                return;
            }

            await NvrClientCallsWrapper.AwaitNvrRequestAsync(usersClientWrapper.RemoveUserAsync(device, userName, ct));
        }
    }
}
