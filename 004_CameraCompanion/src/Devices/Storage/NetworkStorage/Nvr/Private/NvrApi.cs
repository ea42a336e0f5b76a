/*
 * Connects the app's network storage operations to an NVR by resolving the device's address,
 * checking its brand and credentials, and removing storage devices and shares through the NVR
 * services. Every call that talks to the device first turns the host into a usable address: IPv6
 * link-local hosts are swapped for a known IPv4 address where one is found, otherwise brackets are
 * added. Connection details come from the device connection cache when it holds the host, else
 * from the token's API port with HTTPS not configured. NVR and VAPIX errors are rethrown as
 * NasProtocolException, so callers deal with one exception type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Core.Threading;
using Axis.Vapix;
using CameraCompanion.Cameras.AddCameras;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;
using CameraCompanion.Devices.Storage.NetworkStorage.OneClickNas.Api;
using Common.Net;
using CameraCompanion.Devices.Nvr.Authentication;
using CameraCompanion.Devices.Storage.Nvr;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private
{
    internal class NvrApi : INvrApi
    {
        /// <summary>
        /// Storage user names carry this prefix in front of the NVR device id; DeleteUsersAsync
        /// strips it to get back the id the NVR expects.
        /// </summary>
        private const string DeviceIdPrefix = "ACC_";
        /// <summary>
        /// Share names carry this prefix in front of the NVR share id; DeleteDirectoryAsync strips
        /// it before asking the NVR to remove the share.
        /// </summary>
        private const string ShareIdPrefix = "share_";
        private readonly IDeviceBrandClient deviceBrandClient;
        private readonly INvrAuthenticationClient nvrAuthenticationClient;
        private readonly INvrStorageService nvrStorageService;
        private readonly IAdminUserNameSetting adminUserNameSetting;
        private readonly INvrIpv6InstallationService nvrIpv6InstallationService;
        private readonly INvrHostAddressResolver nvrHostAddressResolver;
        private readonly ISecurityModeService securityModeService;
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;

        public NvrApi(IDeviceBrandClient deviceBrandClient, INvrAuthenticationClient nvrAuthenticationClient,
            INvrStorageService nvrStorageService, IAdminUserNameSetting adminUserNameSetting,
            INvrIpv6InstallationService nvrIpv6InstallationService, INvrHostAddressResolver nvrHostAddressResolver,
            ISecurityModeService securityModeService, IDeviceConnectionInfoCache deviceConnectionInfoCache)
        {
            this.deviceBrandClient = deviceBrandClient;
            this.nvrAuthenticationClient = nvrAuthenticationClient;
            this.nvrStorageService = nvrStorageService;
            this.adminUserNameSetting = adminUserNameSetting;
            this.nvrIpv6InstallationService = nvrIpv6InstallationService;
            this.nvrHostAddressResolver = nvrHostAddressResolver;
            this.securityModeService = securityModeService;
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
        }
        
        /// <summary>
        /// Returns true only when the brand query at the resolved address reports
        /// ProductType.PritaRo. A timeout is rethrown so the caller can tell an unreachable device
        /// from a device of another kind, while any other WebException is read as "not this
        /// product" and gives false.
        /// </summary>
        public async Task<bool> VerifyAsync(string host, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(host);

            try
            {
                // The parameter is replaced by the resolved address, so the brand query and the
                // log lines in the catch both use it, for example an IPv4 address in place of a
                // link-local IPv6 host.
                host = await ResolveHostAddressAsync(host, ct);
                var brandInfo = await deviceBrandClient.GetBrandInfoAsync(address: host, ct);

                return brandInfo.ProductType == ProductType.PritaRo;
            }
            catch (WebException exception)
            {
                // The status and the message are both checked, so a timeout is caught even when it
                // is reported only in the exception text.
                if (exception.Status == WebExceptionStatus.Timeout || exception.Message.Contains("Timeout"))
                {
                    Log.Debug($"Timeout when communicating with NVR: {host}. Error: {exception}");
                    throw;
                }
                Log.Debug($"Not an PritaRo: {host}. Error: {exception}");
                return false;
            }
        }
        
        /// <summary>
        /// Returns true once the NVR accepts the token's credentials. Rejection or any other
        /// NvrException comes back as NasProtocolException with the original as inner exception, so
        /// this method never returns false.
        /// </summary>
        public async Task<bool> VerifyCredentialsAsync(NasDeviceToken nasDeviceToken, CancellationToken ct)
        {
            Parameter.RequiresNotNull(nasDeviceToken);

            try
            {
                Log.Info($"Verifying credentials for NAS with address: {nasDeviceToken.Host}");
                // The token must hold a NetworkCredential; any other token type fails this cast
                // with InvalidCastException, which the catch below does not handle.
                var credentials = (NetworkCredential)nasDeviceToken.Token;
                var host = await ResolveHostAddressAsync(nasDeviceToken.Host, ct);
                // Unlike ResolveConnectionInfoAsync, this skips the connection cache and always
                // builds from the token's API port with HTTPS not configured, so the check uses
                // exactly the address and port the caller supplied.
                var connectionInfo = new ConnectionInfo(host,
                    securityModeService.CreateSecurityModeInfo(nasDeviceToken.ApiPort, Sites.InternetSites.Models.HttpsConfiguration.NotConfigured));

                await nvrAuthenticationClient.CheckAuthenticationAsync(connectionInfo, credentials, ct);
                return true;
            }
            catch (NvrException exception)
            {
                throw new NasProtocolException(exception.Message, exception);
            }
        }
        
        /// <summary>
        /// Builds the token locally and does not contact the device, so the host and credentials
        /// are not checked here. The API port is fixed at 80, and later calls pass it to the
        /// security mode service with HTTPS not configured.
        /// </summary>
        public Task<NasDeviceToken> GetNasDeviceTokenAsync(string host, NetworkCredential credentials, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(host);
            Parameter.RequiresNotNull(credentials);

            return TaskBuilder.FromResult<NasDeviceToken>(new NasDeviceToken(host, 80, credentials));
        }

        public Task<ShareInfo> GetShareInfoAsync(NasDeviceToken nasDeviceToken, string shareName, CancellationToken ct)
        {
            throw new NotImplementedException();
        }

        public Task<IEnumerable<NasUser>> ListUsersAsync(NasDeviceToken nasDeviceToken, CancellationToken ct)
        {
            throw new NotImplementedException();
        }

        public Task AddUsersAsync(NasDeviceToken nasDeviceToken, IEnumerable<NewNasUser> users, CancellationToken ct)
        {
            throw new NotImplementedException();
        }

        public Task ModifyUsersAsync(NasDeviceToken nasDeviceToken, IEnumerable<NewNasUser> users, CancellationToken ct)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Deletes one NVR storage device per user name, one after another, on a single resolved
        /// connection. If a delete fails, the loop stops there, so the earlier names stay deleted
        /// and the later ones are left alone.
        /// </summary>
        public async Task DeleteUsersAsync(NasDeviceToken nasDeviceToken, IEnumerable<string> userNames, CancellationToken ct)
        {
            Parameter.RequiresNotNull(nasDeviceToken);
            Parameter.RequiresNotNull(userNames);

            var credentials = (NetworkCredential)nasDeviceToken.Token;

            try
            {
                // Resolved once before the loop, so every delete uses the same address and port,
                // whether they come from the cache or from the token.
                var connectionInfo = await ResolveConnectionInfoAsync(nasDeviceToken, ct);
                foreach (var userName in userNames)
                {
                    // For example, "ACC_1234" gives device id "1234". Replace removes every
                    // occurrence of the prefix, not only a leading one, and a name without the
                    // prefix is passed through unchanged.
                    var deviceId = userName.Replace(DeviceIdPrefix, string.Empty);
                    await nvrStorageService.DeleteStorageDeviceAsync(connectionInfo, credentials, deviceId, ct);
                }
                
            }
            catch (NvrException exception)
            {
                Log.Warn($"An error occurred when deleting user on NVR {nasDeviceToken.Host}, {exception}");
                throw new NasProtocolException(exception.Message);
            }
            catch (VapixException exception)
            {
                Log.Warn($"An error occurred when deleting user on NVR {nasDeviceToken.Host}, {exception}");
                throw new NasProtocolException(exception.Message);
            }
            
        }

        /// <summary>
        /// Only shareName picks the target. It is turned into an NVR share id, and the share is
        /// removed whole. The result is the storage service's own success flag.
        /// </summary>
        public async Task<bool> DeleteDirectoryAsync(NasDeviceToken nasDeviceToken, string shareName, string directoryPath, CancellationToken ct)
        {
            try
            {
                var connectionInfo = await ResolveConnectionInfoAsync(nasDeviceToken, ct);

                var credentials = (NetworkCredential)nasDeviceToken.Token;
                // For example, share name "share_7" gives NVR share id "7".
                var nvrShareId = shareName.Replace(ShareIdPrefix, string.Empty);
                return await nvrStorageService.RemoveShareAsync(connectionInfo, credentials, nvrShareId, ct);
            }
            catch (NvrException exception)
            {
                throw new NasProtocolException(exception.Message, exception);
            }
        }

        public Task<bool> ChangePasswordAsync(NasDeviceToken nasDeviceToken, string userName, string password, CancellationToken ct)
        {
            throw new NotImplementedException();
        }

        public Task<IEnumerable<VolumeInfo>> ListVolumesAsync(NasDeviceToken nasDeviceToken, CancellationToken ct)
        {
            throw new NotImplementedException();
        }

        public Task<bool> IsQuotaEnabledAsync(NasDeviceToken nasDeviceToken, CancellationToken ct)
        {
            throw new NotImplementedException();
        }

        public Task<bool> EnableQuotaAsync(NasDeviceToken nasDeviceToken, int defaultSizeMB, CancellationToken ct)
        {
            throw new NotImplementedException();
        }

        public Task<bool> DisableRecycleBinAsync(NasDeviceToken nasDeviceToken, string shareName, CancellationToken ct)
        {
            throw new NotImplementedException();
        }

        public Task<bool> DisableServicesAsync(NasDeviceToken nasDeviceToken, CancellationToken ct)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns the configured admin user name setting, not a value read from the device.
        /// </summary>
        public string GetDefaultUserName()
        {
            return adminUserNameSetting.Value;
        }
        
        /// <summary>
        /// Prefers the cached connection info for the token's host, since it may carry a port and
        /// security mode found earlier. Only when the cache has nothing does it build a connection
        /// from the token's API port with HTTPS not configured.
        /// </summary>
        private async Task<ConnectionInfo> ResolveConnectionInfoAsync(NasDeviceToken nasDeviceToken, CancellationToken ct)
        {
            var cachedDeviceConnectionInfo = await deviceConnectionInfoCache.TryGetDeviceUsingHostAsync(nasDeviceToken.Host);
            // A cache hit is returned as is, so the token's ApiPort and the host resolution below
            // are both skipped.
            if (cachedDeviceConnectionInfo != null) 
                return cachedDeviceConnectionInfo;
            
            var defaultNvrSecurityMode =
                securityModeService.CreateSecurityModeInfo(nasDeviceToken.ApiPort, Sites.InternetSites.Models.HttpsConfiguration.NotConfigured);
            var host = await ResolveHostAddressAsync(nasDeviceToken.Host, ct);
            return new ConnectionInfo(host, defaultNvrSecurityMode);
        }

        /// <summary>
        /// Turns a host into an address usable for a connection. Only IPv6 link-local hosts are
        /// rewritten; any other host is returned by the resolver unchanged.
        /// </summary>
        private async Task<string> ResolveHostAddressAsync(string host, CancellationToken ct)
        {
            if (LinkLocalIdentifier.IsIpv6LinkLocalAddress(host))
            {
                // The installation service is asked first for an IPv4 address of the link-local
                // host. An empty or null answer falls through to the resolver, which tries its own
                // IPv4 cache before adding brackets.
                var ipv4Address = await nvrIpv6InstallationService.TryGetIpv4AddressAsync(host, ct);
                if (!string.IsNullOrEmpty(ipv4Address))
                    return ipv4Address;
            }
            
            return await nvrHostAddressResolver.ResolveHostAsync(host);
        }
    }
}
