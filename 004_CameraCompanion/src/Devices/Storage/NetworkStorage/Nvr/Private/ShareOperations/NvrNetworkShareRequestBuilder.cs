/*
 * Builds the recorder's CGI URIs for adding, updating, removing and listing shares, and leaves
 * host, path joining and query encoding to INvrRequestBuilder. Each operation has a Device
 * overload and a ConnectionInfo overload that differ only in the target passed on. Add and update
 * share one parameter set, remove sends only the mac, and list sends no parameters.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using CameraCompanion.Devices.DeviceConnection;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.ShareOperations
{
    /// <inheritdoc/>
    internal class NvrNetworkShareRequestBuilder : INvrNetworkShareRequestBuilder
    {
        /// <summary>
        /// Turns a target, CGI path and optional parameter map into the final Uri.
        /// </summary>
        private readonly INvrRequestBuilder nvrRequestBuilder;

        public NvrNetworkShareRequestBuilder(INvrRequestBuilder nvrRequestBuilder)
        {
            this.nvrRequestBuilder = nvrRequestBuilder;
        }

        /// <summary>
        /// The deviceId is sent under the key "mac"; no other parameter goes with a removal.
        /// </summary>
        public Task<Uri> BuildDeleteRequestUriAsync(Device device, string deviceId)
        {
            return nvrRequestBuilder.BuildUriAsync(device, "/axis-cgi/nvr/device/share/remove.cgi", CreateDeleteCgiParameters(deviceId));
        }

        public Task<Uri> BuildDeleteRequestUriAsync(ConnectionInfo connectionInfo, string deviceId)
        {
            return nvrRequestBuilder.BuildUriAsync(connectionInfo, "/axis-cgi/nvr/device/share/remove.cgi", CreateDeleteCgiParameters(deviceId));
        }

        public Task<Uri> CreateListRequestAsync(Device device)
        {
            return nvrRequestBuilder.BuildUriAsync(device, "/axis-cgi/nvr/device/share/list.cgi");
        }

        public Task<Uri> CreateListRequestAsync(ConnectionInfo connectionInfo)
        {
            return nvrRequestBuilder.BuildUriAsync(connectionInfo, "/axis-cgi/nvr/device/share/list.cgi");
        }

        /// <summary>
        /// Unlike the update overloads, every argument must be given, but a null is still left out
        /// of the query rather than sent.
        /// </summary>
        public Task<Uri> BuildAddRequestUriAsync(Device device, string deviceId, int quota, string description, string userName, string sharePassword)
        {
            var cgiParameters = CreateAddOrUpdateCgiParameters(deviceId, quota, description, userName, sharePassword);
            return nvrRequestBuilder.BuildUriAsync(device, "/axis-cgi/nvr/device/share/add.cgi", cgiParameters);
        }

        /// <summary>
        /// Null defaults mean an update can send just mac, readonly and quota, leaving the other
        /// share fields out of the request.
        /// </summary>
        public Task<Uri> BuildUpdateRequestUriAsync(Device device, string deviceId, int quota, string description = null, string userName = null, string sharePassword = null)
        {
            var cgiParameters = CreateAddOrUpdateCgiParameters(deviceId, quota, description, userName, sharePassword);
            return nvrRequestBuilder.BuildUriAsync(device, "/axis-cgi/nvr/device/share/update.cgi", cgiParameters);
        }

        public Task<Uri> BuildUpdateRequestUriAsync(ConnectionInfo connectionInfo, string deviceId, int quota, string description = null, string userName = null, string sharePassword = null)
        {
            var cgiParameters = CreateAddOrUpdateCgiParameters(deviceId, quota, description, userName, sharePassword);
            return nvrRequestBuilder.BuildUriAsync(connectionInfo, "/axis-cgi/nvr/device/share/update.cgi", cgiParameters);
        }

        private static IReadOnlyDictionary<string, string> CreateDeleteCgiParameters(string deviceId)
        {
            return new Dictionary<string, string>
            {
                {"mac", deviceId},
            };
        }

        /// <summary>
        /// Always holds mac, readonly set to "no", and quota. Description, username and password
        /// are added only when non-null. An empty string is still added, while a null leaves the
        /// key out. For example, ("X", 500, null, "u", null) gives mac=X, readonly=no, username=u
        /// and quota=500. The keys are distinct literals, so Add cannot meet a duplicate.
        /// </summary>
        private static IReadOnlyDictionary<string, string> CreateAddOrUpdateCgiParameters(
            string deviceId,
            int quota,
            string description = null,
            string userName = null,
            string sharePassword = null)
        {
            var parameters = new Dictionary<string, string>
            {
                {"mac", deviceId},
                {"readonly", "no"},
            };

            if (description != null)
                parameters.Add("description", description);

            if (userName != null)
                parameters.Add("username", userName);

            if (sharePassword != null)
                parameters.Add("password", sharePassword);

            // Invariant formatting keeps the number free of culture-specific symbols, for example
            // 2048 becomes "2048" and -5 becomes "-5" whatever the machine's culture.
            parameters.Add("quota", quota.ToString(CultureInfo.InvariantCulture));

            return parameters;
        }
    }
}
