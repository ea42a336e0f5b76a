namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Text;
    using System.Threading.Tasks;
    using System.Web;

    using DeviceConnection;

    using Axis.Core.Contracts;
    using Axis.Core.Logging;

    /// <summary>
    /// Class responsible for creating NVR requests. Resolves the hostname, if necessary.
    /// </summary>
    internal class NvrRequestBuilder : INvrRequestBuilder
    {
        private readonly INvrHostAddressResolver nvrHostAddressResolver;

        private readonly IConnectionInfoCache connectioInfoCache;

        public NvrRequestBuilder(INvrHostAddressResolver nvrHostAddressResolver, IConnectionInfoCache connectioInfoCache)
        {
            this.nvrHostAddressResolver = nvrHostAddressResolver;
            this.connectioInfoCache = connectioInfoCache;
        }

        public Task<Uri> BuildUriAsync(Device device, string cgiPath, IReadOnlyDictionary<string, string> parameters = null)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNullOrWhiteSpace(cgiPath, nameof(cgiPath));

            // The cache result is not checked here. If the device has no entry, the next
            // overload's not-null contract rejects it.
            var connectionInfo = this.connectioInfoCache.GetConnectionInfo(device); 
            return this.BuildUriAsync(connectionInfo, cgiPath, parameters);
        }
        
        public async Task<Uri> BuildUriAsync(ConnectionInfo connectionInfo, string cgiPath, IReadOnlyDictionary<string, string> parameters = null)
        {
            Parameter.RequiresNotNull(connectionInfo, nameof(connectionInfo));
            Parameter.RequiresNotNullOrWhiteSpace(cgiPath, nameof(cgiPath));

            var address = connectionInfo.Address;
            var port = connectionInfo.Port;

            return await this.BuildUriAsync(address, port, cgiPath, parameters);
        }

        [SuppressMessage(
            "Microsoft.Maintainability",
            "CA2000:DisposeObjectsBeforeLosingScope",
            Justification = "Contract throws first")]
        public async Task<Uri> BuildUriAsync(string address, int port, string cgiPath, IReadOnlyDictionary<string, string> parameters = null)
        {
            Parameter.RequiresNotNullOrWhiteSpace(address, nameof(address));
            Parameter.Requires(port > 0, nameof(port));
            Parameter.RequiresNotNullOrWhiteSpace(cgiPath, nameof(cgiPath));

            string uri = null;
            try
            {
                // The resolver's result is used as the host part, so the URI may hold a different
                // name or address than the one stored for the device.
                var hostname = await this.nvrHostAddressResolver.ResolveHostAsync(address);
                var uriBuilder =
                    new StringBuilder(FormattableString.Invariant($"http://{hostname}:{port}{cgiPath}"));

                // schemaversion=1 always comes first, so every caller parameter can be joined with
                // "&" without checking its position.
                uriBuilder.Append("?").Append("schemaversion=").Append("1");
                foreach (KeyValuePair<string, string> parameter in parameters ?? new Dictionary<string, string>())
                {
                    // Only the value is encoded; for example, the value "a b" becomes "a+b". Keys
                    // are inserted as given, so they must already be URL-safe.
                    uriBuilder.Append("&").Append(parameter.Key).Append("=").Append(HttpUtility.UrlEncode(parameter.Value));
                }

                uri = uriBuilder.ToString();

                return new Uri(uri);
            }
            catch (UriFormatException ex)
            {
                // uri is filled in just before new Uri, so the log shows the exact text that was
                // rejected. The bare throw keeps the original stack trace.
                Log.Warn($"Invalid format for uri {uri}, {ex}");

                throw;
            }
        }
    }
}
