/*
 * Manages recording shares on a network video recorder by building a request URI, sending it with
 * credentials through the web client and parsing the text reply. Most operations come in two
 * forms: one takes a Device and uses its stored credentials, and the other takes connection
 * details and credentials separately. Create, update, delete and list all follow the same order:
 * the request builder makes the URI, GetNvrStringAsync fetches the reply, and
 * NvrNetworkShareResponseParser turns it into a result. The two Try methods build on these: one
 * finds a listed share whose Mac matches a serial, and the other reissues an update for a listed
 * share.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Devices.DeviceConnection;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.ShareOperations
{
    /// <inheritdoc />
    internal class NvrNetworkShareClient : INvrNetworkShareClient
    {
        /// <summary>
        /// Sends every request built here and returns the recorder's reply as a string for the
        /// parser.
        /// </summary>
        private readonly INvrWebClient nvrWebClient;
        /// <summary>
        /// Produces the CGI URIs; it decides which parameters go into each request.
        /// </summary>
        private readonly INvrNetworkShareRequestBuilder nvrNetworkShareRequestBuilder;

        /// <inheritdoc />
        public NvrNetworkShareClient(INvrWebClient nvrWebClient, INvrNetworkShareRequestBuilder nvrNetworkShareRequestBuilder)
        {
            this.nvrWebClient = nvrWebClient;
            this.nvrNetworkShareRequestBuilder = nvrNetworkShareRequestBuilder;
        }

        /// <summary>
        /// Both arguments are checked before anything is logged or sent. Quota, description, user
        /// name and password are passed through unchanged, and the returned share comes entirely
        /// from ParseCreateShareResponse.
        /// </summary>
        public async Task<NvrNetworkShare> CreateShareAsync(Device device, NvrNetworkShareAddUpdateInfo nvrShareCreationInfo, CancellationToken ct)
        {
            nvrShareCreationInfo.RequiresNotNull();
            device.RequiresNotNull();

            Log.Info($"NVR: Creating share for {nvrShareCreationInfo.DeviceId} on {device}");

            var uri = await nvrNetworkShareRequestBuilder.BuildAddRequestUriAsync(device, nvrShareCreationInfo.DeviceId, nvrShareCreationInfo.Quota,
                nvrShareCreationInfo.Description, nvrShareCreationInfo.UserName, nvrShareCreationInfo.SharePassword);
            var response = await nvrWebClient.GetNvrStringAsync(uri, device.Credentials, ct);

            return NvrNetworkShareResponseParser.ParseCreateShareResponse(response);
        }

        /// <summary>
        /// A rejected update is reported as false with a warning, not as an exception. Errors from
        /// the web client or the parser are not caught here and reach the caller.
        /// </summary>
        public async Task<bool> UpdateShareAsync(Device device, NvrNetworkShareAddUpdateInfo nvrShareCreationInfo, CancellationToken ct)
        {
            device.RequiresNotNull();
            nvrShareCreationInfo.RequiresNotNull();

            Log.Info($"NVR: Updating share for {nvrShareCreationInfo.DeviceId} on {device}. ");

            var uri = await nvrNetworkShareRequestBuilder.BuildUpdateRequestUriAsync(device, nvrShareCreationInfo.DeviceId, nvrShareCreationInfo.Quota,
                nvrShareCreationInfo.Description, nvrShareCreationInfo.UserName, nvrShareCreationInfo.SharePassword);
            var response = await nvrWebClient.GetNvrStringAsync(uri, device.Credentials, ct);

            var status = NvrNetworkShareResponseParser.ParseGeneralShareResponse(response);
            if (status)
                return true;

            Log.Warn($"NVR: Failed to update share on {device}");

            return false;
        }

        /// <summary>
        /// Only connectionInfo and the share info are checked; the credentials are handed straight
        /// to the web client.
        /// </summary>
        public async Task<bool> UpdateShareAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, NvrNetworkShareAddUpdateInfo nvrShareCreationInfo, CancellationToken ct)
        {
            connectionInfo.RequiresNotNull();
            nvrShareCreationInfo.RequiresNotNull();

            Log.Info($"NVR: Updating share for {nvrShareCreationInfo.DeviceId} on {connectionInfo}.");

            var uri = await nvrNetworkShareRequestBuilder.BuildUpdateRequestUriAsync(connectionInfo, nvrShareCreationInfo.DeviceId, nvrShareCreationInfo.Quota,
                nvrShareCreationInfo.Description, nvrShareCreationInfo.UserName, nvrShareCreationInfo.SharePassword);
            var response = await nvrWebClient.GetNvrStringAsync(uri, credentials, ct);

            var status = NvrNetworkShareResponseParser.ParseGeneralShareResponse(response);
            if (status)
                return true;

            Log.Warn($"NVR: Failed to update share on {connectionInfo}.");

            return false;
        }

        /// <summary>
        /// deviceId must be non-blank because the builder sends it as the only "mac" parameter of
        /// the remove request.
        /// </summary>
        public async Task<bool> DeleteShareAsync(Device device, string deviceId, CancellationToken ct)
        {
            device.RequiresNotNull();
            deviceId.RequiresNotNullOrWhiteSpace();

            Log.Info($"NVR: Deleting share {deviceId} on {device}.");

            var uri = await nvrNetworkShareRequestBuilder.BuildDeleteRequestUriAsync(device, deviceId);
            var success = await DeleteShareAsync(uri, device.Credentials, ct);

            if (!success)
                Log.Warn($"NVR: Failed to delete device share for NVR {device}.");

            return success;
        }

        /// <summary>
        /// Unlike the Device overload, no argument is checked before the URI is built.
        /// </summary>
        public async Task<bool> DeleteShareAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, string deviceId, CancellationToken ct)
        {
            var uri = await nvrNetworkShareRequestBuilder.BuildDeleteRequestUriAsync(connectionInfo, deviceId);
            var success = await DeleteShareAsync(uri, credentials, ct);

            if (!success)
                Log.Warn($"NVR: Failed to delete device share for NVR {connectionInfo}.");

            return success;
        }

        /// <summary>
        /// The list request carries no parameters, so it returns every share the recorder reports.
        /// </summary>
        public async Task<IReadOnlyList<ListedNvrNetworkShare>> ListSharesAsync(Device device, CancellationToken ct)
        {
            device.RequiresNotNull();

            Log.Info($"NVR: Listing shares on {device}");

            var request = await nvrNetworkShareRequestBuilder.CreateListRequestAsync(device);
            var response = await nvrWebClient.GetNvrStringAsync(request, device.Credentials, ct);
            return NvrNetworkShareResponseParser.ParseListnetworkSharesResponse(response);
        }

        public async Task<IReadOnlyList<ListedNvrNetworkShare>> ListSharesAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, CancellationToken ct)
        {
            connectionInfo.RequiresNotNull();

            Log.Info($"NVR: Listing shares on {connectionInfo}.");

            var request = await nvrNetworkShareRequestBuilder.CreateListRequestAsync(connectionInfo);
            var response = await nvrWebClient.GetNvrStringAsync(request, credentials, ct);
            return NvrNetworkShareResponseParser.ParseListnetworkSharesResponse(response);
        }

        public async Task<NvrNetworkShareAddUpdateInfo> TryCreateUpdatedNvrNetworkShareAsync(Device device, ListedNvrNetworkShare existingShare)
        {
            device.RequiresNotNull();
            existingShare.RequiresNotNull();

            Log.Info($"Preparing to update share {existingShare.Mac} on ACR {device}.");

            // Keeps the listed share's Mac, quota and user name. The description is null, so the
            // builder leaves it out of the update request. A new GUID in "N" format (32 hex
            // digits, no hyphens) goes in the last argument.
            var shareUpdateInfo = new NvrNetworkShareAddUpdateInfo(existingShare.Mac, Convert.ToInt32(existingShare.QuotaSizeMB), null, existingShare.UserName, Guid.NewGuid().ToString("N", CultureInfo.InvariantCulture));

            // When the recorder rejects the update, null is returned and no success message is
            // logged. No cancellation is possible because CancellationToken.None is passed.
            if (!await UpdateShareAsync(device, shareUpdateInfo, CancellationToken.None))
                return null;

            Log.Info($"Successfully updated share {existingShare.Mac} on ACR {device}.");

            return shareUpdateInfo;
        }

        /// <summary>
        /// Returns null when no share matches or when an NvrException is thrown; any other
        /// exception reaches the caller.
        /// </summary>
        public async Task<ListedNvrNetworkShare> TryGetExistingShareAsync(Device device, string deviceSerial)
        {
            try
            {
                // The match uses string ==, which is ordinal and case-sensitive. If several shares
                // share the Mac, the first one listed wins. CancellationToken.None means the
                // lookup cannot be cancelled.
                var nvrExistingShare = (await ListSharesAsync(device, CancellationToken.None)).FirstOrDefault((share => share.Mac == deviceSerial));

                if (nvrExistingShare == null)
                    Log.Warn($"No share found for {deviceSerial} on NVR {device}.");

                return nvrExistingShare;
            }
            catch (NvrException e)
            {
                Log.Warn($"Failed get existing share for {deviceSerial} on NVR {device} . {e}.");
            }
            return null;
        }

        /// <summary>
        /// Shared by both public delete overloads, which do their own logging; this method only
        /// sends the request and returns the parser's verdict.
        /// </summary>
        private async Task<bool> DeleteShareAsync(Uri request, NetworkCredential credentials, CancellationToken ct)
        {
            var response = await nvrWebClient.GetNvrStringAsync(request, credentials, ct);

            var status = NvrNetworkShareResponseParser.ParseGeneralShareResponse(response);
            if (status)
                return true;

            return false;
        }
    }
}
