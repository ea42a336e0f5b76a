/*
 * Lists, creates, updates and deletes user accounts on a device through the user client. Each
 * method checks its arguments, converts the Device into its VAPIX form, and awaits the client call
 * through NvrClientCallsWrapper.AwaitNvrRequestAsync. Only the listing returns data; the other
 * three complete without a result.
 */
using Axis.Core.Contracts;
using Axis.Vapix.Nvr.Users;
using CameraCompanion.Cameras;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers.Private
{
    internal class NvrUserService : INvrUserService
    {
        private readonly IUserClient userClient;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        public NvrUserService(IUserClient userClient, IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.userClient = userClient;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        public async Task<IReadOnlyList<string>> ListUsersAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            return await NvrClientCallsWrapper.AwaitNvrRequestAsync(userClient.ListUsersAsync(vapixDevice, ct));
        }

        /// <summary>
        /// Only the user's UserName and Password are sent to the client; no other member of NvrUser
        /// is read.
        /// </summary>
        public async Task CreateUserAsync(Device device, UserOperations.NvrUser user, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNull(user);

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            await NvrClientCallsWrapper.AwaitNvrRequestAsync(userClient.CreateUserAsync(vapixDevice, user.UserName, user.Password, ct));
        }

        /// <summary>
        /// Mirrors creation but calls UpdateUserAsync on the client with the same two fields.
        /// </summary>
        public async Task UpdateUserAsync(Device device, UserOperations.NvrUser user, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNull(user);

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            await NvrClientCallsWrapper.AwaitNvrRequestAsync(userClient.UpdateUserAsync(vapixDevice, user.UserName, user.Password, ct));
        }

        public async Task DeleteUserAsync(Device device, string userName, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            // Deletion takes only the name; it is checked for null, empty or whitespace before the
            // device is converted.
            Parameter.RequiresNotNullOrWhiteSpace(userName);

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            await NvrClientCallsWrapper.AwaitNvrRequestAsync(userClient.DeleteUserAsync(vapixDevice, userName, ct));
        }
    }
}
