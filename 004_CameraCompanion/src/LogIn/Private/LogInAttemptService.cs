/*
 * Logs a user in to a site by trying one password against each of the site's devices at the same
 * time, and returns a single site result. PerformLogInAsync waits for any sign-out to finish and
 * resets the connection-info cache from the site's device list. It then starts device discovery,
 * which feeds a replay subject, and gives one task per device to the task handler. Each device
 * task races several connection routes: the known connections, a route found through discovery,
 * and a delayed remote login. The first connectable route is cached; if none connects, a previous
 * connection or a missing marker is cached instead. Telemetry is sent for each device and for the
 * site.
 */
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using CameraCompanion.Common.Delay;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Discovery;
using CameraCompanion.Sites;
using CameraCompanion.Sites.Access.User;
using CameraCompanion.Sites.Private;
using CameraCompanion.Telemetry;
using Common.Mediating;
using Common.Telemetry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.LogIn.Private
{
    internal class LogInAttemptService : ILogInAttemptService
    {
        private readonly IMediator mediator;
        private readonly IDeviceLoginConnectionService deviceLoginConnectionService;
        private readonly IDiscoveryService discoveryService;
        private readonly IDiscoveryLogInFinder discoveryLogInFinder;
        private readonly IDeviceLogInService deviceLogInService;
        private readonly ILogInTaskHandler logInTaskHandler;
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;
        private readonly IDelayService delayService;
        private readonly ILogOutCompletionService logOutCompletionService;

        /// <summary>
        /// Comes from the discovery timeout setting. It is applied to each device separately, so
        /// each device's linked token is cancelled once this much time has passed.
        /// </summary>
        private readonly TimeSpan loginTimeout;
        private readonly ICurrentSite currentSite;

        public LogInAttemptService(IMediator mediator,
            IDeviceLoginConnectionService deviceLoginConnectionService,
            IDiscoveryService discoveryService,
            IDiscoveryLogInFinder discoveryLogInFinder,
            IDeviceLogInService deviceLogInService,
            ILogInTaskHandler logInTaskHandler,
            IDiscoveryTimeoutSetting discoveryTimeout,
            IDeviceConnectionInfoCache deviceConnectionInfoCache,
            IDelayService delayService,
            ILogOutCompletionService logOutCompletionService,
            ICurrentSite currentSite)
        {
            this.mediator = mediator;
            this.deviceLoginConnectionService = deviceLoginConnectionService;
            this.discoveryService = discoveryService;
            this.discoveryLogInFinder = discoveryLogInFinder;
            this.deviceLogInService = deviceLogInService;
            this.logInTaskHandler = logInTaskHandler;
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
            this.delayService = delayService;
            this.logOutCompletionService = logOutCompletionService;
            this.currentSite = currentSite;

            loginTimeout = discoveryTimeout.Timeout;
        }

        public async Task<LogInAttemptResult> PerformLogInAsync(string password, CancellationToken ct)
        {
            Parameter.RequiresNotNull(password);

            Log.Info($"Waiting for signout to finish");
            // Any sign-out that is still running is awaited before the device list is read and the
            // cache is reset.
            await logOutCompletionService.WaitForSignOutAsync();

            var devices = deviceLoginConnectionService.GetDevices();
            // The cache is rebuilt on every attempt. Each device entry is later set to a winning
            // connection, a previous connection or a missing marker.
            deviceConnectionInfoCache.Initialize(devices);

            Log.Info("New log in attempt started");
            // With no devices there is nothing to check the password against, so the attempt
            // succeeds as Administrator. No discovery is started and no site telemetry is sent.
            if (!devices.Any())
            {
                Log.Info("Logged in as admin on empty site attempt started");
                return new LogInAttemptResult(LogInResult.Ok, UserAccessLevel.Administrator);
            }

            // Linking to ct means that cancelling the caller also stops discovery. Discovery can
            // also be stopped on its own below without cancelling the device tasks, which use ct
            // directly.
            using (var discoveryCts = CancellationTokenSource.CreateLinkedTokenSource(ct))
            {
                // Replay buffers every discovered device, so a device task that subscribes late
                // still sees devices that were found earlier.
                var replaySubject = new System.Reactive.Subjects.ReplaySubject<DiscoveredDevice>();
                var discoveryTask = discoveryService.GetDevicesAsync(d => replaySubject.OnNext(d), discoveryCts.Token);

                // Select is lazy, so no device task starts until the handler enumerates this
                // sequence.
                var tasks = devices.Select(device => TryLogInToDeviceAsync(device, password, replaySubject, ct));

                var result = await logInTaskHandler.TryLogInUntilFirstSuccessOrAllFailedAsync(tasks, ct);

                // Discovery is cancelled and awaited before the subject is completed, so OnNext is
                // not called after OnCompleted.
                discoveryCts.Cancel();
                await discoveryTask;
                replaySubject.OnCompleted();

                Log.Info("Finished log in");
                TrackSiteLoginResult(result);

                return result;
            }
        }

        /// <summary>
        /// Sends the site-level outcome and access level under an anonymized site id.
        /// </summary>
        private void TrackSiteLoginResult(LogInAttemptResult result)
        {
            var trackData = TrackData.Create().AddSiteId(TelemetryGuidAnonymizer.GenerateSiteId(currentSite.Value))
                .AddSiteLoginResult(result.LogInResult).AddAccessLevel(result.UserAccessLevel);
            Track.Event(TelemetryCategory.LoggingIn, TelemetryLabel.SiteLoginResult, trackData);
        }

        /// <summary>
        /// Runs every connection route for one device under a token linked to the site token. That
        /// token is cancelled by the login timeout or by a session-ending notification. The method
        /// waits for all routes to finish before it returns.
        /// </summary>
        private Task<DeviceLogInResultBase> TryLogInToDeviceAsync(LogInDevice logInDevice,
                                                                     string password,
                                                                     IObservable<DiscoveredDevice> discoveredDeviceChanged,
                                                                     CancellationToken siteLoginCt) =>
            Log.Context(async () =>
            {
                // Because the usings are nested, the subscription is disposed before deviceCts, so
                // the callback cannot cancel a disposed source.
                using (var deviceCts = CancellationTokenSource.CreateLinkedTokenSource(siteLoginCt))
                using (var sessionEndedSubscription = mediator.DataObservable<SessionStateNotification>()
                                                             .Where(sessionStateNotification =>
                                                                     sessionStateNotification.State == SessionStateNotification.SiteSessionState.Ending)
                                                             .Subscribe(sessionStateNotification =>
                                                                             {
                                                                                 deviceCts.Cancel();
                                                                             }))
                {
                    // The timeout starts before the routes are created, so every route shares the
                    // same window, including the remote route's 10 second delay.
                    deviceCts.CancelAfter(loginTimeout);
                    var loginTasks = CreateLoginTasks(logInDevice, password, discoveredDeviceChanged, deviceCts.Token);

                    Log.Info($"Logging in to {logInDevice} with {loginTasks.Count} login tasks.");
                    // GetDeviceLoginResultAsync removes each finished task from loginTasks. The
                    // list awaited below therefore holds only the routes that were still running.
                    DeviceLogInResultBase loginResult = await GetDeviceLoginResultAsync(logInDevice, loginTasks);

                    // When the site-level token was cancelled, the result is replaced with a
                    // cancelled result, even if a route had produced one.
                    if (siteLoginCt.IsCancellationRequested)
                    {
                        loginResult = new CancelledDeviceLogInResult(logInDevice.SerialNumber);
                    }

                    // Cancels the routes that lost the race, then waits for them so none is still
                    // running when deviceCts is disposed.
                    deviceCts.Cancel();
                    await Task.WhenAll(loginTasks);
                    TrackDeviceLoginResult(loginResult);

                    return loginResult;
                }
            });

        /// <summary>
        /// Sends the device outcome's track name and access level under the anonymized site id.
        /// </summary>
        private void TrackDeviceLoginResult(DeviceLogInResultBase result)
        {
            var trackData = TrackData.Create();
            if (result is ConnectableDeviceLogInResult connectable)
            {
                var address = connectable.LoginConnectionInfo.DeviceConnectionInfo.Address;
            }

            trackData.AddSiteId(TelemetryGuidAnonymizer.GenerateSiteId(currentSite.Value))
                .AddDeviceLoginResult(result.TrackName).AddAccessLevel(result.UserAccessLevel);
            Track.Event(TelemetryCategory.LoggingIn, TelemetryLabel.DeviceLoginResult, trackData);
        }

        /// <summary>
        /// Takes the route tasks in the order they finish and removes each one from the collection
        /// passed in. The first connectable result is cached and returned at once.
        /// </summary>
        private async Task<DeviceLogInResultBase> GetDeviceLoginResultAsync(LogInDevice logInDevice,
                                                                            ICollection<Task<DeviceLogInResultBase>> deviceLoginTasks)
        {
            DeviceLogInResultBase result = null;
            var results = new List<DeviceLogInResultBase>();

            while (deviceLoginTasks.Any())
            {
                var finishedTask = await Task.WhenAny(deviceLoginTasks);
                deviceLoginTasks.Remove(finishedTask);

                result = await finishedTask;

                results.Add(result);

                if (result is ConnectableDeviceLogInResult connectableResult)
                {
                    deviceConnectionInfoCache.AddOrUpdate(connectableResult.LoginConnectionInfo);
                    Log.Info($"Returning result {result}.");
                    // The remaining tasks stay in the collection for the caller to cancel and
                    // await.
                    return result;
                }
            }

            // No route connected. An untrusted-certificate result outranks the result of the last
            // task to finish. For example, NoContact, Untrusted, NoContact in finishing order
            // gives Untrusted.
            result = CheckIfAnyResultIsUntrustedCertificate(results, result);
            SetConnectionInfoForFailedLogin(logInDevice);

            Log.Info($"Returning result {result}.");
            return result;
        }

        /// <summary>
        /// Returns the first untrusted result in finishing order; otherwise it returns the given
        /// result unchanged.
        /// </summary>
        private static DeviceLogInResultBase CheckIfAnyResultIsUntrustedCertificate(IEnumerable<DeviceLogInResultBase> results, 
                                                                                    DeviceLogInResultBase result)
        {
            var untrustedResult = results.FirstOrDefault(r => r is UntrustedDeviceLoginResult);
            if (untrustedResult != null)
            {
                result = untrustedResult;
            }
            return result;
        }

        /// <summary>
        /// Fallback for a device with no connectable route: the device's previous connection is
        /// cached if one exists, otherwise the device is marked as missing.
        /// </summary>
        private void SetConnectionInfoForFailedLogin(LogInDevice loginDevice)
        {
            if (deviceLoginConnectionService.TryGetPreviousDeviceConnection(loginDevice.SerialNumber, out var previousConnection))
            {
                Log.Info($"Updating connection info cache with previous connection for {loginDevice}");
                deviceConnectionInfoCache.AddOrUpdate(previousConnection);
            }
            else
            {
                Log.Info($"Setting missing connection info for {loginDevice}.");
                deviceConnectionInfoCache.SetMissingDeviceConnection(loginDevice.SerialNumber);
            }
        }

        /// <summary>
        /// Builds one task per known connection, plus a remote-login task and a discovery task. The
        /// list therefore always holds at least two tasks, and they all share the device token.
        /// </summary>
        private List<Task<DeviceLogInResultBase>> CreateLoginTasks(LogInDevice logInDevice,
                                                                   string password,
                                                                   IObservable<DiscoveredDevice> discoveredDeviceChanged,
                                                                   CancellationToken ct)
        {
            var loginTasks = deviceLoginConnectionService.GetConnections(logInDevice, ct)
                                                         .Select(connectionTask => TryLogInDeviceAsync(logInDevice.SerialNumber, connectionTask, password, ct))
                                                         .ToList();

            loginTasks.Add(TryLogInRemoteAccessDeviceAsync(logInDevice, password, ct));
            // The discovery finder watches the replayed discovered devices for a connection. Its
            // result goes through the same login path as the known connections.
            loginTasks.Add(TryLogInDeviceAsync(logInDevice.SerialNumber, discoveryLogInFinder.TryFindLogInConnectionAsync(logInDevice, discoveredDeviceChanged, ct), password, ct));
            return loginTasks;
        }

        /// <summary>
        /// Starts a remote login after a fixed delay. Cancellation during the delay or during the
        /// login call gives a cancelled result instead of an exception.
        /// </summary>
        private Task<DeviceLogInResultBase> TryLogInRemoteAccessDeviceAsync(LogInDevice logInDevice,
                                                                            string password,
                                                                            CancellationToken ct) =>
            Log.Context(async () =>
            {
                try
                {
                    // This 10 second head start lets the other routes finish first. If one of them
                    // wins, the device token is cancelled and the remote login never begins.
                    await delayService.WaitAsync(TimeSpan.FromSeconds(10), ct);

                    Log.Info($"Start remote log in on device {logInDevice}");
                    var loginResult = await deviceLogInService.TryRemoteLogInAsync(logInDevice, password, ct);

                    return loginResult;
                }
                catch (OperationCanceledException)
                {
                    // Task was cancelled before it has been started, probably due to another succeeding login result of the device.
                    return new CancelledDeviceLogInResult(logInDevice.SerialNumber);
                }
            });

        /// <summary>
        /// Waits for a route's connection info and logs in with it. A null connection means the
        /// route found no way to reach the device, which gives a NoContact result for that serial.
        /// </summary>
        private Task<DeviceLogInResultBase> TryLogInDeviceAsync(string serial,
                                                                Task<LogInConnectionInfo> connectionTask,
                                                                string password, CancellationToken ct) =>
            Log.Context(async () =>
            {
                var connectionInfo = await connectionTask;

                if (connectionInfo != null)
                {
                    Log.Info($"Start log in device {connectionInfo}");
                    return await deviceLogInService.TryLogInAsync(connectionInfo, password, ct);
                }

                return new NoContactDeviceLogInResult(serial);
            });
    }
}
