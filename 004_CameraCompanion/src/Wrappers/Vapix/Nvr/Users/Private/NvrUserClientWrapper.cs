/*
 * Manages user accounts on an NVR device by forwarding list, create, update and delete calls to
 * the injected VAPIX user client. Each method checks its arguments, awaits the conversion of the
 * Device into its VAPIX form, then starts the client call and passes its task to
 * NvrClientCallsWrapper to await. The two collaborators are set at construction and never
 * replaced.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.UserOperations;

namespace CameraCompanion.Wrappers.Vapix.Nvr.Users.Private
{
    internal class NvrUserClientWrapper : INvrUserClientWrapper
    {
        private readonly Axis.Vapix.Nvr.Users.IUserClient userClient;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        public NvrUserClientWrapper(Axis.Vapix.Nvr.Users.IUserClient userClient,
            IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.userClient = userClient;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        public async Task<IReadOnlyList<string>> ListUsersAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            // The device is converted anew on every call, with no caching, so each request uses
            // whatever the converter returns at that moment.
            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            // The token goes to the client call only, not to the conversion step.
            return await NvrClientCallsWrapper.AwaitNvrRequestAsync(this.userClient.ListUsersAsync(vapixDevice, ct));
        }

        public async Task CreateUserAsync(Device device, NvrUser user, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNull(user);

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            // Only the user's name and password reach the client, and this method does not check
            // them beyond the user being non-null.
            await NvrClientCallsWrapper.AwaitNvrRequestAsync(
                this.userClient.CreateUserAsync(vapixDevice, user.UserName, user.Password, ct));
        }

        public async Task UpdateUserAsync(Device device, NvrUser user, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNull(user);

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            await NvrClientCallsWrapper.AwaitNvrRequestAsync(
                this.userClient.UpdateUserAsync(vapixDevice, user.UserName, user.Password, ct));
        }

        public async Task DeleteUserAsync(Device device, string userName, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            // Here the name itself is checked, so a blank or whitespace name is rejected before
            // any device conversion.
            Parameter.RequiresNotNullOrWhiteSpace(userName);

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            await NvrClientCallsWrapper.AwaitNvrRequestAsync(
                this.userClient.DeleteUserAsync(vapixDevice, userName, ct));
        }
    }
}
