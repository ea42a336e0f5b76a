using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Logging;
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using CameraCompanion.Devices.Discovery;
using CameraCompanion.RemoteAccess;

namespace CameraCompanion.Devices.DeviceConnection.Private.Monitoring
{
    /// <summary>
    /// Single instance, so the dictionary of ongoing checks is shared across the whole application
    /// and spans all callers.
    /// </summary>
    [SingleInstance]
    class ConnectivityChecker : IConnectivityChecker
    {
        private const int MaximumNumberOfPollsRemoteAccess = 5;
        private const int MaximumNumberOfPollsLocal = 2;
        private readonly IDeviceConnectivityService deviceConnectivityService;
        private readonly IRediscoveryService rediscoveryService;
        private readonly IConnectionInfoCache connectionInfoCache;
        private readonly IRemoteAccessInformationService remoteAccessInformationService;
        private readonly IMonitoredDevices monitoredDevices;
        /// <summary>
        /// Guards ongoingConnectivityChecks, which CheckAsync, CancelCheckOnDevice and the check
        /// completions all use from different threads.
        /// </summary>
        private readonly object dictionaryLock = new object();
        private readonly Dictionary<Device, OngoingConnectivity> ongoingConnectivityChecks = new Dictionary<Device,OngoingConnectivity>();

        public ConnectivityChecker(IMonitoredDevices monitoredDevices, 
            IDeviceConnectivityService deviceConnectivityService,
            IRediscoveryService rediscoveryService,
            IConnectionInfoCache connectionInfoCache,
            IRemoteAccessInformationService remoteAccessInformationService)
        {
            this.monitoredDevices = monitoredDevices;
            this.deviceConnectivityService = deviceConnectivityService;
            this.rediscoveryService = rediscoveryService;
            this.connectionInfoCache = connectionInfoCache;
            this.remoteAccessInformationService = remoteAccessInformationService;
        }

        public async Task StartAutomaticChecksAsync(TimeSpan interval, CancellationToken ct)
        {
            // A cancelled delay is caught inside the loop. The loop then re-tests the token and
            // exits, so cancelling stops the checks instead of throwing.
            while (!ct.IsCancellationRequested)
            {
                try
                {
                    foreach (var device in monitoredDevices.GetMonitoredDevices())
                    {
                        // Not awaited, so a slow device does not delay the others or the next
                        // interval. Overlapping checks are merged by CheckAsync.
                        TryCheckAsync(device, ct).FailOnFaulted();
                    }
                    await Task.Delay(interval, ct).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    Log.Info("An automatic connectivity check was canceled.");
                }
            }
            Log.Info("Automatic connectivity checks stopped.");
        }

        /// <summary>
        /// Runs connectivity checks on a device and updates the status of the device. 
        /// If the device is not connectable, a discovery is run. If a device is found
        /// during the discovery, a new connectivity check is run and the status is updated.
        /// </summary>
        /// <param name="device">The device to be checked</param>
        /// <param name="ct">CancelationToken used to cancel the connectivity check and device discovery on the device.</param>
        /// <returns>A task that completes when either the device has a connectivity status, or when the check is canceled.</returns>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "False positive. It's disposed when the task is finished.")]
        public Task CheckAsync(Device device, CancellationToken ct)
        {
            lock (dictionaryLock)
            {
                if (ongoingConnectivityChecks.ContainsKey(device))
                {
                    // A duplicate request for a device that is already being checked gets the
                    // existing task and does not start a second check.
                    return ongoingConnectivityChecks[device].Task;
                }
                ongoingConnectivityChecks[device] = new OngoingConnectivity(ct);
            }
            // Uses the linked token, so CancelCheckOnDevice can stop this check without cancelling
            // the caller's token.
            return UpdateDeviceConnectivityStatusAsync(device, GetCancellationToken(device));
        }

        /// <summary>
        /// Cancels any ongoing connectivity check on the given device.
        /// </summary>
        /// <param name="device">The device</param>
        public void CancelCheckOnDevice(Device device)
        {
            lock (dictionaryLock)
            {
                if (ongoingConnectivityChecks.ContainsKey(device))
                {
                    // The pending task is never completed, so anyone who awaited it through the
                    // dedupe path keeps waiting.
                    ongoingConnectivityChecks[device].Cancel();
                    ongoingConnectivityChecks[device].Dispose();
                    ongoingConnectivityChecks.Remove(device);
                }
            }
        }

        /// <summary>
        /// Runs connectivity checks on the device and updates status.
        /// If the connectivity checks fails, discovery is performed on the device and a new set of connectivity checks
        /// are performed and the result used for updating the status.
        /// </summary>
        /// <param name="device">The device to run check on</param>
        /// <param name="ct">CancelationToken to allow for cancel running checks</param>
        private async Task UpdateDeviceConnectivityStatusAsync(Device device, CancellationToken ct)
        {
            var connectivityResult = await ConnectivityCheckAsync(device, ct);
            UpdateStatus(device, connectivityResult);
            // Discovery is skipped for remote serials and for devices that answered at all,
            // including those with bad credentials.
            if (connectivityResult == ConnectivityResult.NoContact &&
                !remoteAccessInformationService.IsRemoteSerial(device.SerialNumber))
            {
                connectivityResult = await AttemptDeviceDiscoveryAsync(device, ct);
            }

            lock (dictionaryLock)
            {
                // The entry may already have been removed by CancelCheckOnDevice. In that case
                // there is nothing left to complete.
                if (ongoingConnectivityChecks.ContainsKey(device))
                {
                    ongoingConnectivityChecks[device].SetResult(connectivityResult == ConnectivityResult.Ok);
                    ongoingConnectivityChecks[device].Dispose();
                    ongoingConnectivityChecks.Remove(device);
                }
            }
        }

        private async Task TryCheckAsync(Device device, CancellationToken ct)
        {
            if (IsConnectivityCheckNeeded(device))
            {
                try
                {
                    await CheckAsync(device, ct);
                }
                catch (OperationCanceledException)
                {
                    Log.Info($"Automatic connectivity check canceled for device: {device}");
                }
            }
        }

        private bool IsConnectivityCheckNeeded(Device device)
        {
            var status = monitoredDevices.GetConnectionStatus(device);
            // Only devices with no contact or an unknown status are polled automatically. Devices
            // that are OK or have bad credentials are left alone.
            return status == ConnectionStatus.NoContact || status == ConnectionStatus.Unknown;
        }

        /// <summary>
        /// Runs multiple polls connectivity check to determine the connectivity status of the device. 
        /// The result is determined by the last poll iteration result.
        /// </summary>
        /// <param name="device">The device to run connectivity check on</param>
        /// <param name="ct">Cancelation to allow for canceling current polls</param>
        /// <returns>Connectivity result from the last poll iteration</returns>
        private async Task<ConnectivityResult> ConnectivityCheckAsync(Device device, CancellationToken ct)
        {
            Log.Debug($"Started polling on device: {device}");
            ConnectivityResult connectivityResult;
            var isRemote = remoteAccessInformationService.IsRemote(device);
            // Remote devices get 5 polls and local devices 2, because remote access is given more
            // chances to respond.
            var nbrOfPolls = isRemote ? MaximumNumberOfPollsRemoteAccess : MaximumNumberOfPollsLocal;
            int pollIterator = 1;
            do
            {
                Log.Debug($"Poll iteration: {pollIterator++} on device: {device}");
                connectivityResult = await CheckConnectivityAsync(device, ct);
            }
            while (pollIterator <= nbrOfPolls && connectivityResult == ConnectivityResult.NoContact);
            return connectivityResult;
        }

        private Task<ConnectivityResult> CheckConnectivityAsync(Device device, CancellationToken ct)
        {
            var connectionInfo = connectionInfoCache.GetConnectionInfo(device.SerialNumber);
            var deviceConnectionInfo = new DeviceConnectionInfo(device.SerialNumber, connectionInfo);
            return deviceConnectivityService.CheckConnectivityAsync(deviceConnectionInfo, device.Credentials, ct);
        }

        /// <summary>
        /// Run discovery on the given device and update result of running connectivity check is result of discovery is found.
        /// </summary>
        /// <param name="device">The device we want to try and find</param>
        /// <param name="ct">Cancelation to cancel discovery</param>
        private async Task<ConnectivityResult> AttemptDeviceDiscoveryAsync(Device device, CancellationToken ct)
        {
            // Discovery mode is always cleared in finally, with NoContact unless a rediscovered
            // device was checked again, even on cancellation or failure.
            monitoredDevices.EnableDiscoveryMode(device);
            ConnectionStatus connectionStatus = ConnectionStatus.NoContact;
            ConnectivityResult refreshedConnectivityResult = ConnectivityResult.NoContact;
            try
            {
                bool isDeviceFound = await StartDeviceDiscoveryAsync(device, ct);
                if (isDeviceFound)
                {
                    refreshedConnectivityResult = await CheckConnectivityAsync(device, ct);
                    connectionStatus = GetConnectionStatus(refreshedConnectivityResult);
                }
            }
            finally
            {
                monitoredDevices.DisableDiscoveryMode(device, connectionStatus);
            }
            return refreshedConnectivityResult;
        }

        private Task<bool> StartDeviceDiscoveryAsync(Device device, CancellationToken ct)
        {
            Log.Info($"Starting discovery for device: {device}");
            var connectionInfo = connectionInfoCache.GetConnectionInfo(device.SerialNumber);
            var deviceConnectionInfo = new DeviceConnectionInfo(device.SerialNumber, connectionInfo);
            return rediscoveryService.RediscoverDeviceAsync(deviceConnectionInfo, ct);
        }
        
        private CancellationToken GetCancellationToken(Device device)
        {
            lock (dictionaryLock)
            {
                // An entry must exist here. CheckAsync adds one just before calling this method.
                Asserter.Requires(ongoingConnectivityChecks.ContainsKey(device));
                return ongoingConnectivityChecks[device].CancellationToken;
            }
        }

        private void UpdateStatus(Device device, ConnectivityResult connectivityResult)
        {
            var status = GetConnectionStatus(connectivityResult);
            monitoredDevices.Update(device, status);
        }

        private static ConnectionStatus GetConnectionStatus(ConnectivityResult connectivityResult)
        {
            switch (connectivityResult)
            {
                case ConnectivityResult.Ok:
                    return ConnectionStatus.Ok;
                case ConnectivityResult.InvalidCredentials:
                    return ConnectionStatus.InvalidCredentials;
                case ConnectivityResult.NoContact:
                    return ConnectionStatus.NoContact;
                default:
                    // The format uses the invariant culture so the message is the same on every
                    // locale.
                    throw Asserter.FailException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Invalid connectivity result: {0}", connectivityResult));
            }
        }

        private class OngoingConnectivity : IDisposable
        {
            private readonly TaskCompletionSource<bool> tcs;
            private readonly CancellationTokenSource cts;

            public OngoingConnectivity(CancellationToken ct)
            {
                tcs = new TaskCompletionSource<bool>();
                // The second token can never be cancelled, so the linked source is cancelled
                // either by the caller's token or by Cancel.
                cts = CancellationTokenSource.CreateLinkedTokenSource(ct, new CancellationToken());
            }

            public CancellationToken CancellationToken { get { return cts.Token; } }
            public Task Task { get { return tcs.Task; } }

            public void Cancel()
            {
                cts.Cancel();
            }

            public void SetResult(bool connectivityResult)
            {
                // TrySetResult is used so that completing a task that is already complete does not
                // throw.
                tcs.TrySetResult(connectivityResult);
            }

            public void Dispose()
            {
                cts.Dispose();
            }
        }
    }
}
