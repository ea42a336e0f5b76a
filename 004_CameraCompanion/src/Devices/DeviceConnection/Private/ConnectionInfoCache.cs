/*
 * Per-serial store of device connection details that callers can await before the details arrive.
 * Each serial maps to a TaskCompletionSource. Initialize creates pending entries, and the
 * AddOrUpdate overloads complete them. Readers get the entry's task and, for tunneled devices,
 * also resolve the tunnel's connection before converting. A single lock guards the dictionary.
 */
namespace CameraCompanion.Devices.DeviceConnection.Private
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using Axis.Core.Contracts;
    using Axis.Core.DependencyInjection;
    using Axis.Core.Logging;
    using CameraCompanion.SecurityMode;

    [SingleInstance]
    internal class ConnectionInfoCache : IConnectionInfoCache
    {
        /// <summary>
        /// A GUID string, generated once per process, is the address recorded for devices marked as
        /// out of contact; it is not a usable network address.
        /// </summary>
        private static readonly string NoContactIpAddress = Guid.NewGuid().ToString();
        /// <summary>
        /// Ports 80 and 443 are the standard HTTP and HTTPS ports, paired here with the Http
        /// policy.
        /// </summary>
        private static readonly SecurityModeInfo NoContactSecurityModeInfo = new SecurityModeInfo(80, 443, SecurityModePolicies.Http);

        /// <summary>
        /// Key is the serial number. A pending task means details are expected but not yet known; a
        /// completed one holds the latest details set.
        /// </summary>
        private readonly Dictionary<string, TaskCompletionSource<DeviceConnectionInfo>> connectionInfos = new Dictionary<string, TaskCompletionSource<DeviceConnectionInfo>>();
        private readonly object locker = new object();
        private readonly IInternalConnectionInfoConverter connectionInfoConverter;

        public ConnectionInfoCache(IInternalConnectionInfoConverter connectionInfoConverter)
        {
            this.connectionInfoConverter = connectionInfoConverter;
        }

        public void Initialize(IEnumerable<LoginDevice> loginDevices)
        {
            Parameter.RequiresNotNull(loginDevices, nameof(loginDevices));

            lock (this.locker)
            {
                // Pending entries from an earlier round are completed with no-contact info so
                // nothing waiting on them hangs. Completed entries stay as they are.
                foreach (var connection in this.connectionInfos.Where(v => !v.Value.Task.IsCompleted))
                {
                    connection.Value.SetResult(CreateNoContactConnectionInfo(connection.Key));
                }

                // Each login device gets a fresh pending source, replacing any earlier entry for
                // that serial, completed or not. The lock is re-entered inside PrepareConnection,
                // which Monitor permits.
                foreach (var loginDevice in loginDevices)
                {
                    this.PrepareConnection(loginDevice.SerialNumber);
                }
            }
        }

        public void AddOrUpdate(
            string serialNumber,
            string address,
            SecurityModeInfo securityModeInfo,
            string ipv6Address,
            TunnelInfo tunnelInfo = null)
        {
            this.SetConnectionInfo(new DeviceConnectionInfo(serialNumber, new ConnectionInfo(address, securityModeInfo, ipv6Address), tunnelInfo));
        }

        public void SetMissingDeviceConnection(string serialNumber)
        {
            this.SetConnectionInfo(CreateNoContactConnectionInfo(serialNumber));
        }

        public void AddOrUpdate(IEnumerable<DeviceConnectionInfo> deviceConnections)
        {
            Parameter.RequiresNotNull(deviceConnections, nameof(deviceConnections));
            foreach (var deviceConnection in deviceConnections)
            {
                this.SetConnectionInfo(deviceConnection);
            }
        }

        public void AddOrUpdate(DeviceConnectionInfo deviceConnection)
        {
            Parameter.RequiresNotNull(deviceConnection, nameof(deviceConnection));
            this.SetConnectionInfo(deviceConnection);
        }

        public void AddOrUpdate(LoginConnectionInfo loginConnectionInfo)
        {
            Parameter.RequiresNotNull(loginConnectionInfo, nameof(loginConnectionInfo));
            // The tunnel's details are set before the camera's. A reader awaiting the camera then
            // looks up the tunnel serial and already finds it filled.
            if (loginConnectionInfo.TunnelConnectionInfo != null)
            {
                this.SetConnectionInfo(loginConnectionInfo.TunnelConnectionInfo);
            }

            this.SetConnectionInfo(loginConnectionInfo.CameraConnectionInfo);
        }

        /// <inheritdoc />
        public async Task<ConnectionInfo> GetConnectionInfoAsync(string serialNumber)
        {
            Parameter.RequiresNotNull(serialNumber, nameof(serialNumber));
            TaskCompletionSource<DeviceConnectionInfo> connectionInfoSource;
            lock (this.locker)
            {
                if (!this.connectionInfos.TryGetValue(serialNumber, out connectionInfoSource))
                {
                    Asserter.Fail("Connection for serial {0} is missing.", serialNumber);
                }
            }

            // Waits until the serial's entry is completed. For camera A tunneled through NVR N,
            // this awaits A, then recursively awaits N's ConnectionInfo, and passes both to the
            // converter. A null tunnel passes null.
            var deviceConnectionInfo = await connectionInfoSource.Task;
            var tunneledConnectionInfo = deviceConnectionInfo.Tunnel?.SerialNumber != null
                                             ? await this.GetConnectionInfoAsync(deviceConnectionInfo.Tunnel.SerialNumber)
                                             : null;
            return this.connectionInfoConverter.ToConnectionInfo(deviceConnectionInfo, tunneledConnectionInfo);
        }

        public Task<DeviceConnectionInfo> GetDeviceConnectionInfoAsync(Device device)
        {
            return this.GetDeviceConnectionInfoAsync(device.SerialNumber);
        }

        /// <inheritdoc />
        public Task<DeviceConnectionInfo> GetDeviceConnectionInfoAsync(string serialNumber)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber, nameof(serialNumber));
            TaskCompletionSource<DeviceConnectionInfo> connectionInfoSource;
            lock (this.locker)
            {
                if (!this.connectionInfos.TryGetValue(serialNumber, out connectionInfoSource))
                {
                    Asserter.Fail("Connection for serial {0} is missing.", serialNumber);
                }
            }

            // Returns the raw task without following a tunnel, so it may still be pending.
            return connectionInfoSource.Task;
        }

        /// <inheritdoc />
        public Task<ConnectionInfo> GetConnectionInfoAsync(Device device)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            return this.GetConnectionInfoAsync(device.SerialNumber);
        }

        /// <inheritdoc />
        public bool HasConnectionInfo(string serialNumber)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber, nameof(serialNumber));
            lock (this.locker)
            {
                // True for pending entries too, not only for ones whose details are known.
                return this.connectionInfos.ContainsKey(serialNumber);
            }
        }

        private void PrepareConnection(string serialNumber)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber, nameof(serialNumber));
            lock (this.locker)
            {
                Log.Debug("PrepareConnection called for {0}.", serialNumber);
                // Overwrites any existing entry. Anyone awaiting the old task is not completed by
                // later updates, which go to this new source.
                this.connectionInfos[serialNumber] = new TaskCompletionSource<DeviceConnectionInfo>();
            }
        }

        private void SetConnectionInfo(DeviceConnectionInfo connectionInfo)
        {
            lock (this.locker)
            {
                // A pending source is completed in place, releasing its awaiters. A missing or
                // already completed one is replaced first, because SetResult on a completed source
                // throws InvalidOperationException. Earlier awaiters keep the old value.
                if (!this.connectionInfos.TryGetValue(connectionInfo.SerialNumber, out var connectionInfoSource) || connectionInfoSource.Task.IsCompleted)
                {
                    Log.Debug("Creating new TaskCompletionSource for {0}.", connectionInfo);
                    connectionInfoSource = new TaskCompletionSource<DeviceConnectionInfo>();
                    this.connectionInfos[connectionInfo.SerialNumber] = connectionInfoSource;
                }

                Log.Info($"Setting connection info {connectionInfo}");
                connectionInfoSource.SetResult(connectionInfo);
            }
        }

        /// <summary>
        /// Builds connection info from the shared no-contact address and HTTP ports, with no IPv6
        /// address and no tunnel.
        /// </summary>
        private static DeviceConnectionInfo CreateNoContactConnectionInfo(string serialNumber)
        {
            return new DeviceConnectionInfo(serialNumber, NoContactIpAddress, NoContactSecurityModeInfo, null, null);
        }
    }
}
