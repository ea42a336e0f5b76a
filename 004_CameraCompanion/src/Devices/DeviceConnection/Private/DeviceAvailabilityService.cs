/*
 * Decides whether a device can be reached and, when it cannot at first, waits for it.
 * WaitForDeviceAsync checks connectivity once, and on no contact races a polling loop against a
 * rediscovery loop, which runs only for devices that are not remote. It takes whichever finishes
 * first and cancels the other through a shared linked token. If the outcome is a reachable state,
 * it waits a further fixed delay for the device's services to start. Every connectivity result is
 * mapped one to one onto a connection status, and the wait limits depend on product type.
 */
namespace CameraCompanion.Devices.DeviceConnection.Private
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Threading;
    using System.Threading.Tasks;

    using Axis.Core.Contracts;
    using Axis.Core.Logging;

    using Common.Delay;

    using Discovery;
    using Discovery.Description;

    using ProductInfo;

    using RemoteAccess;

    using Task = System.Threading.Tasks.Task;

    internal class DeviceAvailabilityService : IDeviceAvailabilityService
    {
        private readonly IConnectivityService deviceConnectivityService;
        private readonly IConnectionInfoCache connectionInfoCache;
        private readonly IRediscoveryService rediscoveryService;
        private readonly IDelayService delayService;
        private readonly ITimeSource timeSource;
        private readonly IRemoteAccessInformationService remoteAccessInformationService;

        /// <summary>
        /// Extra pause after a device that had no contact becomes reachable, before
        /// WaitForDeviceAsync returns.
        /// </summary>
        private readonly TimeSpan timeToWaitForAllCameraServicesToStart = TimeSpan.FromSeconds(20);
        /// <summary>
        /// Pause before each poll, and between rediscovery rounds when a found device still gives
        /// no contact.
        /// </summary>
        private readonly TimeSpan timeBetweenHttpConnectionAttempts = TimeSpan.FromSeconds(4);

        /// <summary>
        /// Polling limit for every product type except PritaRo, which gets the ten-minute limit
        /// below.
        /// </summary>
        private readonly TimeSpan cameraConnectivityTimeout = TimeSpan.FromMinutes(5);
        private readonly TimeSpan nvrConnectivityTimeout = TimeSpan.FromMinutes(10);

        public DeviceAvailabilityService(
            IConnectivityService deviceConnectivityService,
            IRediscoveryService rediscoveryService,
            IDelayService delayService,
            IRemoteAccessInformationService remoteAccessInformationService,
            IConnectionInfoCache connectionInfoCache,
            ITimeSource timeSource)
        {
            this.deviceConnectivityService = deviceConnectivityService;
            this.rediscoveryService = rediscoveryService;
            this.delayService = delayService;
            this.remoteAccessInformationService = remoteAccessInformationService;
            this.connectionInfoCache = connectionInfoCache;
            this.timeSource = timeSource;
        }

        /// <summary>
        /// Returns the status of the first check unless it is no contact, so only an unreachable
        /// device can take minutes to return. If the device was unreachable and then turns up,
        /// about 20 more seconds pass before the result is returned.
        /// </summary>
        public async Task<ConnectionStatus> WaitForDeviceAsync(
            ProductType productType,
            Device device,
            CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            Log.Info($"Checking initial connectivity for {device}.");
            var connectivity = await CheckConnectivityAsync(productType, device, ct);
            Log.Info($"Initial connectivity check for {device} returned {connectivity}.");

            // Only the no-contact case waits; Ok, InvalidCredentials or UntrustedCertificate return
            // at once with no service delay.
            if (connectivity == ConnectivityResult.NoContact)
            {
                var connectionStatus = await WaitForDeviceAvailabilityWithRediscoveryAsync(productType, device, ct);
                // The services delay follows only Ok, invalid credentials or untrusted
                // certificate; a no-contact outcome returns at once.
                if (connectionStatus != ConnectionStatus.NoContact && connectionStatus != ConnectionStatus.Unknown)
                {
                    Log.Info($"Device {device} is now connectable. Waiting for services to start.");
                    await DelayForServicesToStartAsync(ct);
                    Log.Info($"Device {device} is now connectable. Waiting for services finished.");
                }
                return connectionStatus;                
            }

            return ConvertConnectivityResultToConnectionStatus(connectivity);
        }

        /// <summary>
        /// The first finished task decides the result. A timed-out poll gives NoContact even if
        /// rediscovery might have succeeded later, because the cancel stops rediscovery as well.
        /// </summary>
        private async Task<ConnectionStatus> WaitForDeviceAvailabilityWithRediscoveryAsync(ProductType productType, Device device, CancellationToken ct)
        {
            using (var cts = CancellationTokenSource.CreateLinkedTokenSource(ct))
            {
                var tasks = new List<Task<ConnectivityResult>>();
                // Remote devices are not rediscovered, so for them the polling loop alone decides
                // the result.
                if (!remoteAccessInformationService.IsRemote(device))
                {
                    Log.Info($"Rediscovery started for {device}.");
                    // Rediscovery gets the linked token, so cancelling after the first result
                    // stops it as well.
                    var rediscoveryTask = RediscoverAndCheckConnectivityAsync(productType, device, cts.Token);
                    tasks.Add(rediscoveryTask);
                }

                Log.Info($"Polling started for {device}.");
                var pollingTask = WaitForDeviceConnectivityAsync(productType, device, cts.Token);
                tasks.Add(pollingTask);

                var firstFinishedTask = await Task.WhenAny(tasks);
                // Stops the loser once the first result is in; the winner is already complete, so
                // its result is not affected.
                cts.Cancel();

                // Awaiting the completed task yields its result, or rethrows its exception if it
                // faulted.
                return ConvertConnectivityResultToConnectionStatus(await firstFinishedTask);
            }
        }

        private Task DelayForServicesToStartAsync(CancellationToken ct)
        {
            return delayService.WaitAsync(timeToWaitForAllCameraServicesToStart, ct);
        }
        
        /// <summary>
        /// Retries by calling itself after each failed check, until the device is found and
        /// answers, discovery returns null, or the token is cancelled. On the first call
        /// previousAddress is read from the cache and then passed down unchanged, so the final log
        /// compares against the address from before any rediscovery. Example: the cache holds A,
        /// rounds find B with no contact and then B answering, and the log reads A -&gt; B.
        /// </summary>
        private async Task<ConnectivityResult> RediscoverAndCheckConnectivityAsync(ProductType productType, Device device, CancellationToken ct, string previousAddress = null)
        {
            previousAddress = previousAddress ?? connectionInfoCache.GetConnectionInfo(device).Address;

            // Uses the same product-dependent limit as polling; a null result means the device was
            // not found and ends with NoContact.
            var connectionInfo = await rediscoveryService.TryRediscoverDeviceAsync(device, ct, GetConnectivityTimeoutFor(productType));
            if (connectionInfo == null)
            {
                Log.Info($"Discovery failed for {device}.");
                return ConnectivityResult.NoContact;
            }
            
            Log.Info($"Checking connectivity after rediscovery for {device}@{connectionInfo}.");
            var connectivityResult = await CheckConnectivityAsync(productType, device, ct);
            Log.Info($"Connectivity check returned {connectivityResult} for {device}@{connectionInfo}.");
            if (connectivityResult == ConnectivityResult.NoContact)
            {
                // Found but not answering: wait, then discover again, passing the original address along.
                await delayService.WaitAsync(timeBetweenHttpConnectionAttempts, ct);
                return await RediscoverAndCheckConnectivityAsync(productType, device, ct, previousAddress);
            }

            if (previousAddress != connectionInfo.Address)
            {
                Log.Info($"{device.SerialNumber} was found on a new address. " +
                                $"{previousAddress} -> {connectionInfo.Address}.");
            }

            return connectivityResult;
        }

        /// <summary>
        /// Waits before each check, so the first poll happens 4 seconds in, and loops while the
        /// result is no contact. The limit is a token from timeSource linked with the caller's
        /// token. For a camera, 5 minutes at 4-second spacing allows at most about 75 polls, fewer
        /// when checks take time. Cancellation from either token becomes NoContact instead of an
        /// exception.
        /// </summary>
        private async Task<ConnectivityResult> WaitForDeviceConnectivityAsync(ProductType productType, Device device, CancellationToken ct)
        {
            var actualConnectivityTimeout = GetConnectivityTimeoutFor(productType);
            using (var timeoutCts = timeSource.CreateCtsCanceledAfter(actualConnectivityTimeout))
            using (var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(timeoutCts.Token, ct))
            {
                try
                {
                    ConnectivityResult currentConnectivityResult;
                    do
                    {
                        await delayService.WaitAsync(timeBetweenHttpConnectionAttempts, linkedCts.Token);
                        currentConnectivityResult = await CheckConnectivityAsync(productType, device, linkedCts.Token);
                    }
                    while (currentConnectivityResult == ConnectivityResult.NoContact);
                    // Any result other than no contact ends polling, including invalid credentials
                    // or an untrusted certificate.
                    return currentConnectivityResult;
                }
                catch (OperationCanceledException)
                {
                    return ConnectivityResult.NoContact;
                }
            }
        }

        private Task<ConnectivityResult> CheckConnectivityAsync(ProductType productType, Device device, CancellationToken ct)
        {
            return deviceConnectivityService.CheckConnectivityAsync(productType, device, ct);
        }

        /// <summary>
        /// Maps the four known results onto the statuses of the same name; any other value throws.
        /// </summary>
        private static ConnectionStatus ConvertConnectivityResultToConnectionStatus(ConnectivityResult connectivityResult)
        {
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
                    // Any other value is outside the four results this service maps, and fails
                    // loudly.
                    throw Asserter.FailException(string.Format(
                        CultureInfo.InvariantCulture,
                        "Invalid connectivity result: {0}",
                        connectivityResult));
            }
        }

        /// <summary>
        /// Only PritaRo gets the 10-minute limit; every other product type gets 5 minutes.
        /// </summary>
        private TimeSpan GetConnectivityTimeoutFor(ProductType type)
        {
            return type == ProductType.PritaRo ? nvrConnectivityTimeout : cameraConnectivityTimeout;
        }
    }
}
