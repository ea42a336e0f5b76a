/*
 * Shared NVR URI builder that takes the target as a Device, as ConnectionInfo, or as a raw address
 * and port, plus a CGI path and optional query parameters.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CameraCompanion.Devices.DeviceConnection;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private
{
    internal interface INvrRequestBuilder
    {
        /// <summary>
        /// parameters defaults to null in all three overloads, so callers may leave it out.
        /// </summary>
        Task<Uri> BuildUriAsync(Device device, string cgiPath, IReadOnlyDictionary<string, string> parameters = null);

        Task<Uri> BuildUriAsync(ConnectionInfo connectionInfo, string cgiPath, IReadOnlyDictionary<string, string> parameters = null);

        Task<Uri> BuildUriAsync(string address, int port, string cgiPath, IReadOnlyDictionary<string, string> parameters = null);
    }
}
