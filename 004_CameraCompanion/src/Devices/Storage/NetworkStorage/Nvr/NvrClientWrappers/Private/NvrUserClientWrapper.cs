namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers.Private
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using Axis.Vapix.Nvr.Users;
    using Cameras;
    using UserOperations;
    using static System.FormattableString;

    /// <summary>
    /// Asynchronous wrapper for the calls to the <see cref="UserClient"/>.
    /// </summary>
    /// <remarks>
    /// Operations wrapped on this client allow to do CRUD operations with users of an <see cref="Device"/>.
    /// </remarks>
    internal class NvrUserClientWrapper : INvrUserClientWrapper
    {
        private readonly IUserClient userClient;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        /// <summary>
        /// Initializes a new instance of the <see cref="NvrUserClientWrapper"/> class.
        /// </summary>
        /// <param name="userClient">An <see cref="IUserClient"/> instance,
        /// that offers methods to list/create/update/delete users of an NVR.</param>
        /// <param name="toVapixDeviceConverter">An <see cref="IToVapixDeviceConverter"/> instance, that
        /// is in charge of converting a Camera Companion device to a VAPIX device.</param>
        public NvrUserClientWrapper(IUserClient userClient, IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.userClient = userClient;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        /// <inheritdoc />
        public async Task<IReadOnlyList<string>> ListUsersAsync(Device device, CancellationToken ct)
        {
            // A null device is rejected before it is converted.
            Parameter.RequiresNotNull(device, nameof(device));

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            // Returns the user names as the shared helper gives them back.
            return await NvrClientCallsWrapper.AwaitNvrRequestAsync(userClient.ListUsersAsync(vapixDevice, ct));
        }

        /// <inheritdoc />
        public async Task CreateUserAsync(Device device, NvrUser user, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            // The user supplies both the name and the password sent to the recorder.
            Parameter.RequiresNotNull(user, nameof(user));

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            // Only the user name and password are passed on to the recorder.
            await NvrClientCallsWrapper.AwaitNvrRequestAsync(
                userClient.CreateUserAsync(vapixDevice, user.UserName, user.Password, ct));
        }

        /// <inheritdoc />
        public async Task UpdateUserAsync(Device device, NvrUser user, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNull(user, nameof(user));

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            // Updating sends the same two fields as creating, with the user name picking the user
            // to change.
            await NvrClientCallsWrapper.AwaitNvrRequestAsync(
                userClient.UpdateUserAsync(vapixDevice, user.UserName, user.Password, ct));
        }

        /// <inheritdoc />
        public async Task DeleteUserAsync(Device device, string userName, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            // Deleting needs only the user name, and a blank name is rejected.
            Parameter.RequiresNotNullOrWhiteSpace(userName, nameof(userName));

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            await NvrClientCallsWrapper.AwaitNvrRequestAsync(
                userClient.DeleteUserAsync(vapixDevice, userName, ct));
        }
    }
}
