/*
 * Finds working credentials for an NVR by trying a short ordered list of candidates against the
 * device's authentication check. Only NvrInvalidCredentialsException counts as a wrong guess; any
 * other error from the check propagates and ends the search. The Device overload takes its
 * address, port and stored credentials from the connection cache and the device, then runs the
 * same search.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Nvr.Authentication;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;
using CameraCompanion.Sites.Access;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Sites.InternetSites.Models;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.SystemOperations
{
    internal class NvrCredentialsService : INvrCredentialsService
    {
        private readonly CameraCompanion.Devices.Nvr.Authentication.INvrAuthenticationClient nvrAuthenticationClient;
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;
        private readonly ISecurityModeService securityModeService;
        private readonly INetworkCredentialsService networkCredentialsService;
        /// <summary>
        /// Together with the password below, this forms the default-credential guess that is tried
        /// on every search.
        /// </summary>
        private readonly string defaultUserName = DefaultCredentials.AxisUserName;
        private readonly string defaultPassword = DefaultCredentials.DefaultAxisPassword;

        public NvrCredentialsService(CameraCompanion.Devices.Nvr.Authentication.INvrAuthenticationClient nvrAuthenticationClient,
            IDeviceConnectionInfoCache deviceConnectionInfoCache, ISecurityModeService securityModeService,
            INetworkCredentialsService networkCredentialsService)
        {
            this.nvrAuthenticationClient = nvrAuthenticationClient;
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
            this.securityModeService = securityModeService;
            this.networkCredentialsService = networkCredentialsService;
        }

        /// <summary>
        /// Tries each candidate in order and returns the first one the NVR accepts, or null when
        /// none is accepted. With supplied credentials, for example user "op" with password "p",
        /// the order is: op/p, the default credential, the default user name with "p", and then the
        /// current user's credentials. Without supplied credentials, only the last two kinds of
        /// guesses are tried.
        /// </summary>
        public async Task<NetworkCredential> TryFindCredentialsAsync(string address, uint port,
            CancellationToken ct, NetworkCredential credentials = null)
        {
            Parameter.RequiresNotNullOrWhiteSpace(address);
            // Port zero is rejected; the check below connects on the given port.
            Parameter.Requires(port != 0);
            
            var defaultCredential = new NetworkCredential(defaultUserName, defaultPassword);
            var currentUserCredentials = networkCredentialsService.GetCurrentUserCredentials();
             
            // The third guess keeps the supplied password but uses the default user name, so a
            // device whose password was changed while its user name was not can still be found.
            var credentialsGuesses = credentials is not null
                ? new List<NetworkCredential>
                {
                    credentials,
                    defaultCredential,
                    new(DefaultCredentials.AxisUserName, credentials.Password),
                    currentUserCredentials
                }
                : new List<NetworkCredential>
                {
                    defaultCredential,
                    currentUserCredentials
                };

            // Guesses are checked one at a time, so the order above decides which credential wins
            // when more than one would work.
            foreach (var credential in credentialsGuesses)
            {
                if (await IsAuthenticationValidAsync(address, port, credential, ct))
                {
                    return credential;
                }
            }

            // Null means every guess was rejected as invalid credentials; other failures never get
            // here because they propagate from the check.
            return null;
        }

        public async Task<NetworkCredential> TryFindCredentialsAsync(Device device, CancellationToken ct)
        {
            var deviceConnectionInfo = await deviceConnectionInfoCache.GetAsync(device);
            // Uses the cached address and port rather than anything on the device itself. When
            // device.Credentials is null, the search falls back to the default and current-user
            // guesses only.
            return await TryFindCredentialsAsync(deviceConnectionInfo.Address, (uint)deviceConnectionInfo.Port, ct, device.Credentials);
        }

        public NetworkCredential GetCurrentUserCredentials()
        {
            return networkCredentialsService.GetCurrentUserCredentials();
        }

        public async Task<bool> IsAuthenticationValidAsync(Device device, CancellationToken ct)
        {
            try
            {
                // The device overload lets the authentication client choose how to reach the
                // device; only a credentials rejection turns into false.
                await nvrAuthenticationClient.CheckAuthenticationAsync(device, ct);
                return true;
            }
            catch (NvrInvalidCredentialsException)
            {
                return false;
            }
        }

        /// <summary>
        /// Uses the given port with HTTPS not configured.
        /// </summary>
        public async Task<bool> IsAuthenticationValidAsync(string address, uint port, NetworkCredential credential, CancellationToken ct)
        {
            var connectionInfo = new ConnectionInfo(address, securityModeService.CreateSecurityModeInfo(port, HttpsConfiguration.NotConfigured));
            
            try
            {
                await nvrAuthenticationClient.CheckAuthenticationAsync(connectionInfo, credential, ct);
                return true;
            }
            catch (NvrInvalidCredentialsException)
            {
                return false;
            }
        }
    }
}
