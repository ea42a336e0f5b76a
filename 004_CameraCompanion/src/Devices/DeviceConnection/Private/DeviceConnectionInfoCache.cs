/*
 * Caches one connection info per device serial number as a TaskCompletionSource, so callers can
 * ask for a device's connection before it is known and get a task that completes once it is set.
 * Initialize sets up pending entries for the login devices, and the AddOrUpdate overloads and
 * SetMissingDeviceConnection complete them through SetConnectionInfo. Every set value is also
 * pushed to DeviceConnectionChanged. The dictionary is guarded by one lock, while tasks are
 * awaited and subscribers notified outside it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;

namespace CameraCompanion.Devices.DeviceConnection.Private
{
    [SingleInstance]
    internal class DeviceConnectionInfoCache : IDeviceConnectionInfoCache, IResettableDeviceConnectionInfoCache
    {
        /// <summary>
        /// A fresh GUID string per process, used as the address of devices that could not be
        /// reached, so it is unlikely to equal any real host looked up in
        /// TryGetDeviceUsingHostAsync.
        /// </summary>
        private static readonly string NoContactIpAddress = Guid.NewGuid().ToString();

        private static readonly SecurityMode.SecurityModeInfo NoContactSecurityModeInfo =
            new(80u, 443u,
                SecurityMode.SecurityModePolicies.Http);

        /// <summary>
        /// Keyed by serial number; a completed source holds the current info, and a pending one
        /// means the device is expected but not yet resolved.
        /// </summary>
        private readonly Dictionary<string, TaskCompletionSource<DeviceConnectionInfo>> connectionInfos = new();
        private readonly object locker = new();
        private readonly Subject<DeviceConnectionInfo> deviceConnectionInfoSubject = new();
        public IObservable<DeviceConnectionInfo> DeviceConnectionChanged => deviceConnectionInfoSubject;

        public void Initialize(IEnumerable<LogInDevice> loginDevices)
        {
            Parameter.RequiresNotNull(loginDevices, nameof(loginDevices));

            lock (locker)
            {
                // Pending sources are completed with no-contact info first, so anyone awaiting
                // GetAsync from an earlier round is released instead of waiting on a source about
                // to be replaced.
                foreach (var deviceTask in connectionInfos.Where(v => !v.Value.Task.IsCompleted))
                {
                    deviceTask.Value.TrySetResult(CreateNoContactConnectionInfo(deviceTask.Key));
                }

                // Each login device gets a new pending source, overwriting any existing entry;
                // entries for serials not in loginDevices stay as they are. The lock in
                // PrepareConnection re-enters this one on the same thread.
                foreach (var loginDevice in loginDevices)
                {
                    PrepareConnection(loginDevice.SerialNumber);
                }
            }
        }

        public void SetMissingDeviceConnection(string serialNumber)
            => SetConnectionInfo(CreateNoContactConnectionInfo(serialNumber));

        public void AddOrUpdate(IEnumerable<DeviceConnectionInfo> deviceConnections)
        {
            Parameter.RequiresNotNull(deviceConnections, nameof(deviceConnections));

            foreach (var deviceConnection in deviceConnections)
            {
                SetConnectionInfo(deviceConnection);
            }
        }

        public void AddOrUpdate(DeviceConnectionInfo deviceConnection)
        {
            Parameter.RequiresNotNull(deviceConnection, nameof(deviceConnection));

            SetConnectionInfo(deviceConnection);
        }

        public void AddOrUpdate(LogInConnectionInfo loginConnectionInfo)
        {
            Parameter.RequiresNotNull(loginConnectionInfo, nameof(loginConnectionInfo));

            // The tunnel's own info is stored under the tunnel's serial before the camera's info,
            // so a caller woken by the camera's entry can already read the tunnel.
            if (loginConnectionInfo.TunnelConnectionInfo is not null)
            {
                SetConnectionInfo(loginConnectionInfo.TunnelConnectionInfo);
            }

            SetConnectionInfo(loginConnectionInfo.DeviceConnectionInfo);
        }

        public async Task<DeviceConnectionInfo> TryGetDeviceUsingHostAsync(string host)
        {
            List<Task<DeviceConnectionInfo>> deviceConnectionTasks;
            lock (locker)
            {
                // Only completed tasks are copied, so the WhenAll below never waits; devices still
                // pending are not searched.
                deviceConnectionTasks = connectionInfos
                    .Where(kvp => kvp.Value.Task.IsCompleted)
                    .Select(kvp => kvp.Value.Task)
                    .ToList();
            }

            // Matches on IPv4 or IPv6 address and returns null when nothing matches; if two
            // entries share the host, SingleOrDefault throws InvalidOperationException.
            var connectionInfo = (await Task.WhenAll(deviceConnectionTasks))
                .SingleOrDefault(c => c.Address == host || c.Ipv6Address == host);
            
            return connectionInfo;
        }
        

        public Task<DeviceConnectionInfo> GetAsync(Device device)
            => GetAsync(device.SerialNumber);

        public Task<DeviceConnectionInfo> GetAsync(string serialNumber)
        {
            Parameter.RequiresNotNull(serialNumber, nameof(serialNumber));

            TaskCompletionSource<DeviceConnectionInfo> deviceConnectionTaskCompletionSource;
            lock (locker)
            {
                // The source is read under the lock but its task is returned outside it; it may
                // still be pending until SetConnectionInfo completes it.
                if (connectionInfos.TryGetValue(serialNumber, out deviceConnectionTaskCompletionSource) == false)
                {
                    Asserter.Fail("Connection for serial {0} is missing.", serialNumber);
                }
            }

            return deviceConnectionTaskCompletionSource.Task;
        }

        public bool HasConnectionInfo(string serialNumber)
        {
            Parameter.RequiresNotNull(serialNumber, nameof(serialNumber));

            lock (locker)
            {
                return connectionInfos.ContainsKey(serialNumber);
            }
        }

        public async Task ResetConnectionInfoToHttpAsync(string serialNumber)
        {
            // Waits until the device's info is known, then keeps its ports and swaps only the
            // policies for HTTP. Because the stored source is then completed, AddOrUpdate replaces
            // it with a new one and notifies subscribers.
            var connectionInfo = await GetAsync(serialNumber);
            var securityModeInfo = connectionInfo.SecurityModeInfo;
            var httpSecurityModeInfo = securityModeInfo
                .With(securityModePolicies: SecurityMode.SecurityModePolicies.Http);
            var httpConnectionInfo = connectionInfo
                .With(securityModeInfo: httpSecurityModeInfo);

            AddOrUpdate(httpConnectionInfo);
        }

        private void PrepareConnection(string serialNumber)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber, nameof(serialNumber));

            lock (locker)
            {
                Log.Debug("PrepareConnection called for {0}.", serialNumber);
                connectionInfos[serialNumber] = new();
            }
        }

        private void SetConnectionInfo(DeviceConnectionInfo connectionInfo)
        {
            TaskCompletionSource<DeviceConnectionInfo> deviceConnectionTaskCompletionSource;
            
            lock (locker)
            {
                // A completed source cannot take a new result, so a missing or already completed
                // entry is replaced by a new source; a pending one is completed in place,
                // releasing its waiters.
                if (connectionInfos.TryGetValue(connectionInfo.SerialNumber, out deviceConnectionTaskCompletionSource) == false
                    || deviceConnectionTaskCompletionSource.Task.IsCompleted)
                {
                    Log.Debug("Creating new TaskCompletionSource for {0}.", connectionInfo);
                    deviceConnectionTaskCompletionSource = new();

                    connectionInfos[connectionInfo.SerialNumber] = deviceConnectionTaskCompletionSource;
                }
            }

            Log.Info($"Setting connection info {connectionInfo}");

            // TrySetResult is used so a source that is already completed does not throw here.
            deviceConnectionTaskCompletionSource.TrySetResult(connectionInfo);

            // Subscribers are notified after the lock is released, on every set, including updates
            // that did not change the value.
            deviceConnectionInfoSubject.OnNext(connectionInfo);
        }

        private static DeviceConnectionInfo CreateNoContactConnectionInfo(string serialNumber)
            => new(serialNumber, NoContactIpAddress, NoContactSecurityModeInfo, null,null);
    }
}
