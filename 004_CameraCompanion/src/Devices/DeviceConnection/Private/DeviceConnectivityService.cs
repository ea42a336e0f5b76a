/*
 * Checks whether a device at a given address and port answers and whether the given credentials
 * are accepted, and reduces the outcome to Ok, InvalidCredentials or NoContact. Both public entry
 * points share one private path and differ only in the timeout they pass. That path builds a
 * VapixDevice, queries the HTTP connectivity client with a user group derived from the current
 * user's access level, and rejects a responder whose serial number differs from the expected one.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix;
using Axis.Vapix.Maintenance;
using Axis.Core.Logging;
using Axis.Vapix.Param;
using CameraCompanion.Sites.Access.User;
using Axis.Core.Contracts;

namespace CameraCompanion.Devices.DeviceConnection.Private
{
    class DeviceConnectivityService : IDeviceConnectivityService
    {
        readonly IHttpConnectivityClient httpConnectivityClient;
        readonly ICurrentUserService currentUserService;
        /// <summary>
        /// Timeouts handed to the HTTP client: 2 seconds for the regular check and 35 seconds for
        /// the long-timeout variant.
        /// </summary>
        readonly TimeSpan shortConnectivityCheckTimeout = TimeSpan.FromSeconds(2);
        readonly TimeSpan longConnectivityCheckTimeout = TimeSpan.FromSeconds(35);

        public DeviceConnectivityService(IHttpConnectivityClient httpConnectivityClient, ICurrentUserService currentUserService)
        {
            this.httpConnectivityClient = httpConnectivityClient;
            this.currentUserService = currentUserService;
        }
            
        public async Task<ConnectivityResult> CheckConnectivityAsync(DeviceConnectionInfo deviceConnection, NetworkCredential credentials, CancellationToken ct)
        {
            var result = await CheckHttpConnectivityAsync(deviceConnection, credentials, 
                shortConnectivityCheckTimeout, ct);
            return GetConnectivityResult(result);
        }

        public async Task<ConnectivityResult> CheckConnectivityLongTimeoutAsync(DeviceConnectionInfo deviceConnectionInfo, NetworkCredential credentials, CancellationToken ct)
        {
            var result = await CheckHttpConnectivityAsync(deviceConnectionInfo, credentials, 
                longConnectivityCheckTimeout, ct);
            return GetConnectivityResult(result);
        }

        private async Task<DeviceConnectivityResult> CheckHttpConnectivityAsync(DeviceConnectionInfo deviceConnectionInfo, 
                                                                NetworkCredential credentials,
                                                                TimeSpan timeout, 
                                                                CancellationToken ct)
        {
            var device = new VapixDevice(deviceConnectionInfo.Address, deviceConnectionInfo.Port, credentials);
            // The user group comes from the current user's access level, so the same device and
            // credentials can be checked against a different group depending on who is logged in.
            var httpConnectivity = await httpConnectivityClient.GetConnectivityAsync(device, GetUserGroup(), timeout, ct);
            // A null or empty reported serial does not count as a mismatch, so the reported flags
            // pass through; only a non-empty serial that differs when compared ignoring case
            // counts as a different device.
            if (!String.IsNullOrEmpty(httpConnectivity.SerialNumber) && 
                !httpConnectivity.SerialNumber.EqualsIgnoreCase(deviceConnectionInfo.SerialNumber))
            {
                Log.Warn("Unexpected device found on {0}:{1}. Expected: {2}, Found: {3}", 
                    deviceConnectionInfo.Address, deviceConnectionInfo.Port, deviceConnectionInfo.SerialNumber,
                    httpConnectivity.SerialNumber);
                // Reporting a mismatch as neither connectable nor authorized makes
                // GetConnectivityResult return NoContact, so a different device on the expected
                // address is treated like an unreachable one.
                return new DeviceConnectivityResult(false, false);
            }
            return new DeviceConnectivityResult(httpConnectivity.IsConnectable, httpConnectivity.IsAuthorized);
        }

        /// <summary>
        /// Authorization is tested first, so it wins regardless of the connectable flag:
        /// (connectable false, authorized true) gives Ok, (true, false) gives InvalidCredentials,
        /// and (false, false) gives NoContact.
        /// </summary>
        private static ConnectivityResult GetConnectivityResult(DeviceConnectivityResult result)
        {
            if (result.IsAuthorized)
            {
                return ConnectivityResult.Ok;
            }
            if (result.IsConnectable)
            {
                return ConnectivityResult.InvalidCredentials;
            }
            return ConnectivityResult.NoContact;
        }

        /// <summary>
        /// Operator and Viewer both map to the Viewer group, and Unknown passes through. Any other
        /// level throws through Asserter instead of picking a group.
        /// </summary>
        private UserGroup GetUserGroup()
        {
            switch (currentUserService.CurrentUserAccessLevel)
            {
                case UserAccessLevel.Administrator:
                    return UserGroup.Admin;
                case UserAccessLevel.Operator:
                case UserAccessLevel.Viewer:
                    {
                        return UserGroup.Viewer;
                    }
                case UserAccessLevel.Unknown:
                    return UserGroup.Unknown;
                default:
                    throw Asserter.FailException("Invalid user access level: {0}", currentUserService.CurrentUserAccessLevel);
            }
        }
    }
}
