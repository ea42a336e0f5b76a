/*
 * Checks whether an API id is available, either on a Device or from connection info plus
 * credentials, optionally requiring a minimum version.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.DeviceConnection;

namespace CameraCompanion.Devices.Api
{
    public interface IApiService
    {
        /// <summary>
        /// minVersion defaults to null and follows the token, because optional parameters must come
        /// last.
        /// </summary>
        Task<bool> IsApiAvailableAsync(Device device, string apiId, CancellationToken ct, Version minVersion = null);

        Task<bool> IsApiAvailableAsync(
            ConnectionInfo connectionInfo,
            NetworkCredential credentials,
            string apiId,
            CancellationToken ct,
            System.Version minVersion = null);
    }
}
