using System;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.UserOperations.Private
{
    internal interface INvrUserRequestBuilder
    {
        /// <summary>
        /// Creates a <see cref="System.Uri"/> for the request to list all <see cref="NvrUser"/>s on a device.
        /// </summary>
        /// <param name="device">The <see cref="Device"/> to list the users on.</param>
        /// <returns>The <see cref="System.Uri"/> for the request to list all the <see cref="NvrUser"/>s on the device.</returns>
        Task<Uri> BuildListUsersRequestAsync(Device device);

        /// <summary>
        /// Creates a <see cref="System.Uri"/> for the request to create an <see cref="NvrUser"/> on a device.
        /// </summary>
        /// <param name="device">The <see cref="Device"/> to create the user on.</param>
        /// <param name="user">The <see cref="NvrUser"/> to create.</param>
        /// <returns>The <see cref="System.Uri"/> for the request to create an <see cref="NvrUser"/> on the device.</returns>
        Task<Uri> BuildCreateUserRequestAsync(Device device, NvrUser user);

        /// <summary>
        /// Creates a <see cref="System.Uri"/> for the request to update an <see cref="NvrUser"/> on a device.
        /// </summary>
        /// <param name="device">The <see cref="Device"/> to update the user on.</param>
        /// <param name="user">The <see cref="NvrUser"/> to update.</param>
        /// <returns>The <see cref="System.Uri"/> for the request to update an <see cref="NvrUser"/> on the device.</returns>
        Task<Uri> BuildUpdateUserRequestAsync(Device device, NvrUser user);

        /// <summary>
        /// Creates a <see cref="System.Uri"/> for the request to delete an <see cref="NvrUser"/> from a device.
        /// </summary>
        /// <param name="device">The <see cref="Device"/> to delete the user from.</param>
        /// <param name="user">The <see cref="NvrUser"/> to delete.</param>
        /// <returns>The <see cref="System.Uri"/> for the request to delete an <see cref="NvrUser"/> from the device.</returns>
        Task<Uri> BuildDeleteUserRequestAsync(Device device, NvrUser user);
    }
}
