using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix;
using Axis.Vapix.Maintenance;
using Axis.Vapix.Param;
using CameraCompanion.Devices;
using CameraCompanion.Devices.DeviceConnection;


namespace CameraCompanion.Wrappers.Vapix.Maintenance
{
    /// <summary>
    /// HTTP/HTTPS connectivity client wrapper.
    /// </summary>
    public interface IHttpConnectivityClientWrapper
    {
        /// <summary>
        /// Tests if device's /netwl API which is used by FlexTour, is accessible.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="userGroup">Test connectivity with this user level.</param>
        /// <param name="timeout">How long to wait for an HTTP response.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        /// <returns>Information about the tested protocol.</returns>
        Task<HttpConnectivity> GetConnectivityAsync(Device device, UserGroup userGroup, TimeSpan timeout,
            CancellationToken ct);

        /// <summary>
        /// Tests if device's /netwl API which is used by Camera Companion, is accessible. Omits user group check.
        /// </summary>
        /// <param name="deviceConnectionInfo">IP address and HTTP port to use</param>
        /// <param name="userGroup">Test connectivity with this user level.</param>
        /// <param name="credentials"><see cref="NetworkCredential"/>.</param>
        /// <param name="timeout">How long to wait for an HTTP response.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        /// <returns>Information about the tested protocol.</returns>
        Task<HttpConnectivity> GetConnectivityAsync(ConnectionInfo deviceConnectionInfo,
            UserGroup userGroup,  NetworkCredential credentials, TimeSpan timeout,
            CancellationToken ct);
    }
}
