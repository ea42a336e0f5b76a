/*
 * Builds the set of login attempts for one internet camera. GetConnections collects up to six
 * candidates in a fixed order: local and external IP address, host name and manual address passed
 * straight to the device connection factory, then host name and manual address looked up through
 * SRV records. Direct candidates are wrapped as finished tasks. The SRV candidates start running
 * as soon as they are added and finish with null when the lookup fails. Callers get tasks rather
 * than results, so they can await them in any order.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Sites.InternetSites.Models;
using CameraCompanion.Sites.InternetSites.Private.Srv;

namespace CameraCompanion.Sites.InternetSites.Private
{
    internal class InternetSiteConnectionService : IInternetSiteConnectionService
    {
        private readonly ISrvRecordService srvRecordService;
        private readonly ISecurityModeService securityModeService;
        private readonly IDeviceConnectionFactory deviceConnectionFactory;

        public InternetSiteConnectionService(ISrvRecordService srvRecordService, ISecurityModeService securityModeService, IDeviceConnectionFactory deviceConnectionFactory)
        {
            this.srvRecordService = srvRecordService;
            this.securityModeService = securityModeService;
            this.deviceConnectionFactory = deviceConnectionFactory;
        }

        /// <summary>
        /// Returns a list that is already filled, so any SRV lookups are running when this returns.
        /// The list order follows the call order below, and ct reaches only the two SRV candidates.
        /// </summary>
        public IEnumerable<Task<LogInConnectionInfo>> GetConnections(InternetCamera camera, CancellationToken ct)
        {
            // A null camera is rejected before any of its properties is read.
            Parameter.RequiresNotNull(camera);
            var connections = new List<Task<LogInConnectionInfo>>();

            TryAddLocalConnection(camera, connections);
            TryAddExternalConnection(camera, connections);
            TryAddHostnameConnection(camera, connections);
            TryAddManualConnection(camera, connections);
            TryAddResolvedHostnameConnection(camera, connections, ct);
            TryAddResolvedManualConnection(camera, connections, ct);
            
            return connections;
        }

        private void TryAddLocalConnection(InternetCamera siteDevice, IList<Task<LogInConnectionInfo>> connections)
        {
            // A null local address skips this candidate without calling the factory; see
            // TryCreateLoginConnectionInfo below.
            var connectionInfo = TryCreateLoginConnectionInfo(siteDevice, siteDevice.LocalAddress, siteDevice.LocalPort);
            if (connectionInfo == null) { return; }

            AddConnection(connectionInfo, connections);
        }

        private void TryAddExternalConnection(InternetCamera siteDevice, IList<Task<LogInConnectionInfo>> connections)
        {
            var connectionInfo = TryCreateLoginConnectionInfo(siteDevice, siteDevice.ExternalAddress, siteDevice.ExternalPort);
            if (connectionInfo == null) { return; }

            AddConnection(connectionInfo, connections);
        }

        private void TryAddHostnameConnection(InternetCamera siteDevice, IList<Task<LogInConnectionInfo>> connections)
        {
            // The host name is passed as a string with the external port. A null result from the
            // factory means no candidate.
            var connectionInfo = deviceConnectionFactory.TryCreateLoginConnectionInfo(siteDevice, siteDevice.HostName, siteDevice.ExternalPort);
            if (connectionInfo == null) { return; }

            AddConnection(connectionInfo, connections);
        }

        private void TryAddManualConnection(InternetCamera siteDevice, IList<Task<LogInConnectionInfo>> connections)
        {
            // The manual address is tried directly even when it is a host name.
            // TryAddResolvedManualConnection may add an SRV-based candidate for the same address.
            var connectionInfo = deviceConnectionFactory.TryCreateLoginConnectionInfo(siteDevice, siteDevice.ManualAddress, siteDevice.ManualPort);
            if (connectionInfo == null) { return; }

            AddConnection(connectionInfo, connections);
        }

        private void TryAddResolvedHostnameConnection(InternetCamera siteDevice, IList<Task<LogInConnectionInfo>> connections, CancellationToken ct)
        {
            if (string.IsNullOrWhiteSpace(siteDevice.HostName))
            {
                return;
            }

            // An empty or whitespace-only host name is skipped above because it would make the SRV
            // service's argument check throw when the lookup starts.
            connections.Add(ResolveConnectionAsync(siteDevice.SerialNumber, siteDevice.HostName, ct));
        }

        private void TryAddResolvedManualConnection(InternetCamera siteDevice, IList<Task<LogInConnectionInfo>> connections, CancellationToken ct)
        {
            if (string.IsNullOrWhiteSpace(siteDevice.ManualAddress))
            {
                return;
            }

            // In case user wrote ip address manually
            if (System.Net.IPAddress.TryParse(siteDevice.ManualAddress, out _))
            {
                // An IP literal gets no SRV lookup. It is used only through the direct candidate
                // from TryAddManualConnection.
                Log.Info("Manual address was already an IP address {0}", siteDevice.ManualAddress);
                return;
            }
            
            connections.Add(ResolveConnectionAsync(siteDevice.SerialNumber, siteDevice.ManualAddress, ct));
        }

        private async Task<LogInConnectionInfo> ResolveConnectionAsync(string serialNumber, string hostName, CancellationToken ct)
        {
            var record = await srvRecordService.GetSrvRecordAsync(hostName, ct);

            if (record.IsSuccessful)
            {
                // IPEndPoint ports lie in 0..65535, so the cast to uint keeps the value.
                var securityMode = securityModeService.CreateSecurityModeInfo((uint)record.IpEndPoint.Port, HttpsConfiguration.NotConfigured);
                return new LogInConnectionInfo(new DeviceConnectionInfo(serialNumber, record.IpEndPoint.Address.ToString(), securityMode), LogInApi.CameraParametersCgi);
            }

            return null;
        }

        // returns null if address is null
        private LogInConnectionInfo TryCreateLoginConnectionInfo(InternetCamera camera, System.Net.IPAddress address, uint? port)
        {
            if (address == null)
            {
                return null;
            }

            // The address is formatted as text, so IPv4 and IPv6 addresses go through the same
            // string-based factory call as host names.
            return deviceConnectionFactory.TryCreateLoginConnectionInfo(camera, address.ToString(), port);
        }

        /// <summary>
        /// Wraps a ready result with Task.FromResult so that direct and SRV candidates share one
        /// list type. A null info adds nothing.
        /// </summary>
        private static void AddConnection(LogInConnectionInfo connectionInfo, IList<Task<LogInConnectionInfo>> connectionInfos)
        {
            if (connectionInfo != null)
            {
                connectionInfos.Add(Task.FromResult(connectionInfo));
            }
        }
    }
}
