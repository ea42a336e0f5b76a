/*
 * Builds request URIs for the NVR user-management endpoints: list, create, update and delete. Each
 * method passes a fixed CGI path, plus any query parameters, to the shared request builder, which
 * produces the Uri asynchronously for the given device.
 */
namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.UserOperations.Private
{
    using System;
    using System.Threading.Tasks;
    using Axis.Core.Contracts;
    using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private;

    internal class NvrUserRequestBuilder : INvrUserRequestBuilder
    {
        private readonly INvrRequestBuilder nvrRequestBuilder;

        public NvrUserRequestBuilder(INvrRequestBuilder nvrRequestBuilder)
        {
            this.nvrRequestBuilder = nvrRequestBuilder;
        }

        /// <summary>
        /// Listing users sends no parameters.
        /// </summary>
        public Task<Uri> BuildListUsersRequestAsync(Device device)
        {
            return this.nvrRequestBuilder.BuildUriAsync(device, "/axis-cgi/nvr/user/get.cgi");
        }

        public Task<Uri> BuildCreateUserRequestAsync(Device device, NvrUser user)
        {
            return this.nvrRequestBuilder.BuildUriAsync(
                device,
                "/axis-cgi/nvr/user/create.cgi",
                GetUserNameAndPasswordParameters(user));
        }

        public Task<Uri> BuildUpdateUserRequestAsync(Device device, NvrUser user)
        {
            return this.nvrRequestBuilder.BuildUriAsync(
                device,
                "/axis-cgi/nvr/user/update.cgi",
                GetUserNameAndPasswordParameters(user));
        }

        /// <summary>
        /// Delete identifies the user by name only; the password is not sent.
        /// </summary>
        public Task<Uri> BuildDeleteUserRequestAsync(Device device, NvrUser user)
        {
            return this.nvrRequestBuilder.BuildUriAsync(
                device,
                "/axis-cgi/nvr/user/delete.cgi",
                new System.Collections.Generic.Dictionary<string, string>
                    {
                        { "username", user.UserName }
                    });
        }

        /// <summary>
        /// Create and update share this parameter set: username and password, in a new dictionary
        /// on each call. Both values are taken from the user as given, with no checks here.
        /// </summary>
        private static System.Collections.Generic.IReadOnlyDictionary<string, string>
            GetUserNameAndPasswordParameters(NvrUser user)
        {
            return new System.Collections.Generic.Dictionary<string, string>
                       {
                           { "username", user.UserName },
                           { "password", user.Password }
                       };
        }
    }
}
