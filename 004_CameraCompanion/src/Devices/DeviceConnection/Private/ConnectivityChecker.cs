/*
 * Runs connectivity checks against devices and writes the results into MonitoredDevices. At most
 * one check per serial number is tracked in a lock-guarded dictionary; later callers join it
 * through a TaskCompletionSource. A check that finds no contact puts the device into discovery
 * mode, tries to rediscover it, and checks again if that works. The entry is completed, disposed
 * and removed when the check ends, or cancelled and removed by CancelCheckOnDevice.
 */
namespace CameraCompanion.Devices.DeviceConnection.Private
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Core.Contracts;
    using Axis.Core.DependencyInjection;
    using Axis.Core.Logging;
    using CameraCompanion.Devices.Discovery;
    using CameraCompanion.Devices.ProductInfo;
    using CameraCompanion.NonCameraDevices;

    [SingleInstance]
    internal class ConnectivityChecker : IConnectivityChecker
    {
        private readonly IMonitoredDevices monitoredDevices;
        private readonly IConnectivityService deviceConnectivityService;
        private readonly IRediscoveryService rediscoveryService;
        private readonly IDeviceFactory deviceFactory;
        private readonly INonCameraDeviceSettingService nonCameraDeviceSettingService;

        private readonly object dictionaryLock = new object();
        /// <summary>
        /// Keyed by serial number; an entry exists only while a check on that device is in
        /// progress.
        /// </summary>
        private readonly Dictionary<string, OngoingConnectivity> ongoingConnectivityChecks =
            new Dictionary<string, OngoingConnectivity>();

        public ConnectivityChecker(
            IMonitoredDevices monitoredDevices,
            IConnectivityService deviceConnectivityService,
            IRediscoveryService rediscoveryService,
            IDeviceFactory deviceFactory,
            INonCameraDeviceSettingService nonCameraDeviceSettingService)
        {
            this.monitoredDevices = monitoredDevices;
            this.deviceConnectivityService = deviceConnectivityService;
            this.rediscoveryService = rediscoveryService;
            this.deviceFactory = deviceFactory;
            this.nonCameraDeviceSettingService = nonCameraDeviceSettingService;
        }

        public Task<ConnectionStatus> CheckAsync(string serialNumber, CancellationToken ct)
        {
            CancellationToken token;
            lock (this.dictionaryLock)
            {
                // Duplicate requests are coalesced: a second caller for the same serial gets the
                // running check's task and its own token is ignored.
                if (this.ongoingConnectivityChecks.ContainsKey(serialNumber))
                {
                    // Joiners await the completion source, which is completed only when the first
                    // caller's check reaches its final step.
                    return this.ongoingConnectivityChecks[serialNumber].Task;
                }

                var newCheck = new OngoingConnectivity(ct);
                this.ongoingConnectivityChecks[serialNumber] = newCheck;
                // The check runs on the linked token, so it stops when either the first caller's
                // token or CancelCheckOnDevice cancels.
                token = this.ongoingConnectivityChecks[serialNumber].CancellationToken;
            }

            // The device object and the check itself are created outside the lock, so other
            // serials are not blocked while this one runs.
            var device = this.deviceFactory.Create(serialNumber);
            return this.UpdateDeviceConnectivityStatusAsync(device, token);
        }

        public void CancelCheckOnDevice(string device)
        {
            lock (this.dictionaryLock)
            {
                if (this.ongoingConnectivityChecks.ContainsKey(device))
                {
                    // Cancelling then disposing the linked source stops the running check, and
                    // removing the entry lets the next CheckAsync start a fresh one.
                    this.ongoingConnectivityChecks[device].Cancel();
                    this.ongoingConnectivityChecks[device].Dispose();
                    this.ongoingConnectivityChecks.Remove(device);
                }
            }
        }

        public async Task<ConnectionStatus> TryCheckAsync(string serialNumber, CancellationToken ct)
        {
            // Only devices stored as NoContact or Unknown are checked; an unmonitored serial reads
            // as Unknown and so is checked too.
            if (IsConnectivityCheckNeeded(this.monitoredDevices.GetConnectionStatus(serialNumber)))
            {
                try
                {
                    await this.CheckAsync(serialNumber, ct);
                }
                catch (OperationCanceledException)
                {
                    // Cancellation is logged and swallowed, and the currently stored status is
                    // returned instead.
                    Log.Info($"Automatic connectivity check canceled for device: {serialNumber}");
                }
            }

            return this.monitoredDevices.GetConnectionStatus(serialNumber);
        }

        private async Task<ConnectionStatus> UpdateDeviceConnectivityStatusAsync(Device device, CancellationToken ct)
        {
            var connectivityResult = await this.CheckConnectivityAsync(device, ct);
            // The first result is stored before any discovery, so observers see NoContact while
            // rediscovery is tried.
            this.UpdateStatus(device, connectivityResult);

            if (connectivityResult == ConnectivityResult.NoContact)
            {
                // After discovery the result is Ok, InvalidCredentials or UntrustedCertificate
                // from the re-check, or NoContact if rediscovery failed.
                connectivityResult = await this.AttemptDeviceDiscoveryAsync(device, ct);
            }

            lock (this.dictionaryLock)
            {
                // The entry may already be gone if the device was removed and its check cancelled,
                // in which case there is nothing to complete.
                if (this.ongoingConnectivityChecks.ContainsKey(device.SerialNumber))
                {
                    this.ongoingConnectivityChecks[device.SerialNumber].SetResult(GetConnectionStatus(connectivityResult));

                    this.ongoingConnectivityChecks[device.SerialNumber].Dispose();
                    this.ongoingConnectivityChecks.Remove(device.SerialNumber);
                }
            }

            // The first caller gets the same mapped status that joiners receive.
            return GetConnectionStatus(connectivityResult);
        }

        private static bool IsConnectivityCheckNeeded(ConnectionStatus connectionStatus)
        {
            return connectionStatus == ConnectionStatus.NoContact || connectionStatus == ConnectionStatus.Unknown;
        }

        private async Task<ConnectivityResult> AttemptDeviceDiscoveryAsync(Device device, CancellationToken ct)
        {
            // While the device is InDiscovery, MonitoredDevices.Update ignores other results for
            // it, so parallel error handling cannot overwrite the status mid-discovery.
            this.monitoredDevices.EnableDiscoveryMode(device.SerialNumber);

            var connectionStatus = ConnectionStatus.NoContact;
            var refreshedConnectivityResult = ConnectivityResult.NoContact;
            try
            {
                Log.Debug($"Starting discovery for device: {device}");

                // Rediscovery itself runs with no cancellation; only the re-check after it honours
                // the token.
                if (await this.rediscoveryService.TryRediscoverDeviceAsync(device, CancellationToken.None))
                {
                    refreshedConnectivityResult = await this.CheckConnectivityAsync(device, ct);
                    connectionStatus = GetConnectionStatus(refreshedConnectivityResult);
                }
            }
            finally
            {
                // Discovery mode is always left, setting NoContact unless the re-check ran; for
                // example, a rediscovered device whose re-check returns Ok goes InDiscovery to Ok.
                this.monitoredDevices.DisableDiscoveryMode(device.SerialNumber, connectionStatus);
            }

            return refreshedConnectivityResult;
        }

        private async Task<ConnectivityResult> CheckConnectivityAsync(
            Device device,
            CancellationToken ct)
        {
            try
            {
                // Devices registered as non-camera devices are checked with their own product
                // type; all others are checked as cameras.
                if (this.nonCameraDeviceSettingService.TryGetDevice(device.SerialNumber, out NonCameraDevice ncDevice))
                {
                    return await this.deviceConnectivityService.CheckConnectivityAsync(ncDevice.ProductType, device, ct);
                }

                return await this.deviceConnectivityService.CheckConnectivityAsync(ProductType.Camera, device, ct);
            }
            catch (Axis.Vapix.UserSetupRequiredException)
            {
                Log.Warn($"Device {device} requires a root password. It is probably factory defaulted.");
                return ConnectivityResult.InvalidCredentials;
            }
            catch (Devices.Storage.NetworkStorage.Nvr.Exceptions.NvrUserSetupRequiredException)
            {
                Log.Warn($"Device {device} requires a root password. It is probably factory defaulted.");
                return ConnectivityResult.InvalidCredentials;
            }
        }

        private void UpdateStatus(Device device, ConnectivityResult connectivityResult)
        {
            var connectionStatus = GetConnectionStatus(connectivityResult);
            this.monitoredDevices.Update(device.SerialNumber, connectionStatus);
        }

        private static ConnectionStatus GetConnectionStatus(ConnectivityResult connectivityResult)
        {
            // Maps each of the four connectivity results to the connection status of the same
            // name; any other value fails through Asserter.
            switch (connectivityResult)
            {
                case ConnectivityResult.Ok:
                    return ConnectionStatus.Ok;
                case ConnectivityResult.InvalidCredentials:
                    return ConnectionStatus.InvalidCredentials;
                case ConnectivityResult.UntrustedCertificate:
                    return ConnectionStatus.UntrustedCertificate;
                case ConnectivityResult.NoContact:
                    return ConnectionStatus.NoContact;
                default:
                    throw Asserter.FailException(
                      string.Format(CultureInfo.InvariantCulture, "Invalid connectivity result: {0}", connectivityResult));
            }
        }

        /// <summary>
        /// Pairs the result that joining callers await with the cancellation source that drives the
        /// running check.
        /// </summary>
        private class OngoingConnectivity : IDisposable
        {
            private readonly TaskCompletionSource<ConnectionStatus> tcs;
            private readonly CancellationTokenSource cts;

            public OngoingConnectivity(CancellationToken ct)
            {
                this.tcs = new TaskCompletionSource<ConnectionStatus>();
                // The linked source is cancelled when the caller's token cancels or when Cancel is
                // called directly.
                this.cts = CancellationTokenSource.CreateLinkedTokenSource(ct, CancellationToken.None);
            }

            public CancellationToken CancellationToken => this.cts.Token;

            public Task<ConnectionStatus> Task => this.tcs.Task;

            public void Cancel()
            {
                this.cts.Cancel();
            }

            public void SetResult(ConnectionStatus connectivityResult)
            {
                // TrySetResult is used, so setting a result a second time does nothing instead of
                // throwing.
                this.tcs.TrySetResult(connectivityResult);
            }

            public void Dispose()
            {
                this.cts.Dispose();
            }
        }
    }
}
