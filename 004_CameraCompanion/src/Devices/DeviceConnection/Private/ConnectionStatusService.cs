/*
 * Tracks and publishes the connection status of monitored devices by wiring outside events to the
 * MonitoredDevices store and the ConnectivityChecker. Device collection changes add devices to or
 * drop them from the store, and each added device gets a connectivity check. Streaming "no
 * contact" errors and camera configuration errors each start a new check unless the device is in
 * maintenance or discovery. Every status change the store raises is forwarded to the
 * ConnectionStatusChanged observable. The store holds the status; this class holds no per-device
 * state of its own.
 */
namespace CameraCompanion.Devices.DeviceConnection.Private
{
    using System;
    using System.Linq;
    using System.Reactive.Linq;
    using System.Reactive.Subjects;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Core.Contracts;
    using Axis.Core.DependencyInjection;
    using Axis.Core.Logging;
    using Cameras.ErrorStatus;
    using CameraCompanion.ApplicationStartup.Services;
    using CameraCompanion.Configuration.ConfigurationTasks;
    using CameraCompanion.Devices.CollectionChanges;
    using CameraCompanion.Media.StreamingSessions;

    /// <summary>Service that keeps track of the connection status of all monitored devices.</summary>
    [SingleInstance]
    internal class ConnectionStatusService : IAutoStartedPlugin, IDisposable, IConnectionStatusService
    {
        private readonly IMonitoredDevices monitoredDevices;
        private readonly IConnectivityChecker connectivityChecker;
        private readonly IDeviceCollectionChangeNotifier deviceCollectionChangeNotifier;
        /// <summary>
        /// A plain Rx subject, so a subscriber sees only the changes raised after it subscribes and
        /// gets no replay of current statuses.
        /// </summary>
        private readonly Subject<ConnectionStatusChangedNotification> subject;

        public ConnectionStatusService(
            IMonitoredDevices monitoredDevices,
            IConnectivityChecker connectivityChecker,
            IDeviceCollectionChangeNotifier deviceCollectionChangeNotifier,
            ICameraErrorService cameraErrorService,
            IStreamingSessionService streamingSessionService)
        {
            this.monitoredDevices = monitoredDevices;
            this.connectivityChecker = connectivityChecker;
            this.deviceCollectionChangeNotifier = deviceCollectionChangeNotifier;
            this.subject = new Subject<ConnectionStatusChangedNotification>();

            // These three subscriptions are made at construction, so error handling and change
            // forwarding run before Start is called; Start only wires up collection changes.
            monitoredDevices.ConnectionStatusChanged += this.HandleConnectivityUpdate;
            cameraErrorService.CameraError.Subscribe(this.HandleConfigurationError);
            streamingSessionService.SessionErrorOccurred += this.StreamingSessionServiceOnSessionErrorOccurred;
        }

        public IObservable<ConnectionStatusChangedNotification> ConnectionStatusChanged => this.subject;

        public void Start()
        {
            Log.Info("Starting Connection status service.");
            // Added devices begin at Unknown and are checked immediately, and an Updated device
            // (stored again, e.g. a recorder the add-cameras wizard has just set up) is checked
            // again on its new connection; Removing devices are dropped and any running check on
            // them is cancelled.
            this.deviceCollectionChangeNotifier.DeviceCollectionChanges
                .Where(change => change.Action == DeviceCollectionChangeAction.Added || change.Action == DeviceCollectionChangeAction.Updated)
                .Select(change => change.SerialNumber)
                .Subscribe(this.Add);

            // Add and Remove run synchronously on whatever thread the notifier pushes changes
            // from.
            this.deviceCollectionChangeNotifier.DeviceCollectionChanges
                .Where(change => change.Action == DeviceCollectionChangeAction.Removing)
                .Select(change => change.SerialNumber)
                .Subscribe(this.Remove);
        }

        public ConnectionStatus GetStatus(string device)
        {
            Parameter.RequiresNotNull(device);
            // A device that is not monitored yields Unknown rather than an error.
            return this.monitoredDevices.GetConnectionStatus(device);
        }

        public bool HasStatus(string device, params ConnectionStatus[] status)
        {
            var deviceStatus = this.GetStatus(device);

            // An empty status list always gives false; for example HasStatus(d, Ok, NoContact) is
            // true when d is stored as NoContact.
            return status.Any(s => s == deviceStatus);
        }

        public async Task<ConnectionStatus> GetRefreshedStatusAsync(string serialNumber, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);
            var connectionStatusBeforeConnectivityCheck = this.monitoredDevices.GetConnectionStatus(serialNumber);

            // A device in maintenance or discovery is not checked, because the store would ignore
            // any result while it is in those modes.
            if (connectionStatusBeforeConnectivityCheck.IsInMaintenanceOrDiscovery())
            {
                return connectionStatusBeforeConnectivityCheck;
            }

            // If a check on this serial is already running, this awaits that check and the
            // caller's token does not affect it.
            await this.connectivityChecker.CheckAsync(serialNumber, ct);
            // The stored status is returned rather than the check's own result, so a device that
            // is not monitored still reports Unknown.
            return this.GetStatus(serialNumber);
        }

        public void EnableMaintenanceMode(string serialNumber)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);
            this.monitoredDevices.EnableMaintenanceMode(serialNumber);
        }

        public void DisableMaintenanceMode(string serialNumber, ConnectionStatus newStatus)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);
            // The mode is left before the check starts, because MonitoredDevices.Update ignores
            // results for a device still marked InMaintenance.
            this.monitoredDevices.DisableMaintenanceMode(serialNumber, newStatus);
            // The check is not awaited; any fault is handed to FailOnFaulted.
            this.connectivityChecker.CheckAsync(serialNumber, CancellationToken.None).FailOnFaulted();
        }

        public void Dispose()
        {
            // Only the store event and the subject are released here; the camera error and
            // streaming subscriptions made in the constructor are not touched.
            this.monitoredDevices.ConnectionStatusChanged -= this.HandleConnectivityUpdate;
            this.subject.Dispose();
        }

        private void Add(string serialNumber)
        {
            // The device must be in the store before the check runs, since Update drops results
            // for unmonitored serials; a repeat Add keeps the existing status but still starts a
            // check.
            this.monitoredDevices.Add(serialNumber);
            this.connectivityChecker.CheckAsync(serialNumber, CancellationToken.None).FailOnFaulted();
        }

        private void Remove(string serialNumber)
        {
            this.monitoredDevices.Remove(serialNumber);
            // The device is removed first, so a check that finishes late finds it unmonitored and
            // its Update has no effect.
            this.connectivityChecker.CancelCheckOnDevice(serialNumber);
        }

        private void HandleConnectivityUpdate(
            object sender,
            ConnectionStatusChangedNotification connectionStatusChangedNotification)
        {
            // Forwarded synchronously on the thread that raised the event, after MonitoredDevices
            // has released its lock.
            this.subject.OnNext(connectionStatusChangedNotification);
        }

        private void StreamingSessionServiceOnSessionErrorOccurred(
            object sender,
            StreamingSessionErrorEventArgs streamingSessionErrorEventArgs)
        {
            // Streaming errors other than NoContact are ignored.
            if (streamingSessionErrorEventArgs.Error == StreamingSessionError.NoContact)
            {
                this.HandleError(streamingSessionErrorEventArgs.ConnectionPoint.MediaServerInformation.SerialNumber);
            }
        }

        private void HandleError(string serialNumber)
        {
            var deviceStatus = this.monitoredDevices.GetConnectionStatus(serialNumber);
            if (deviceStatus.IsInMaintenanceOrDiscovery())
            {
                return;
            }

            this.connectivityChecker.CheckAsync(serialNumber, CancellationToken.None).FailOnFaulted();
        }

        private void HandleConfigurationError(ICameraError cameraError)
        {
            var serialNumber = cameraError.Camera.SerialNumber;
            var deviceStatus = this.monitoredDevices.GetConnectionStatus(serialNumber);
            if (deviceStatus.IsInMaintenanceOrDiscovery())
            {
                return;
            }

            // A NoContact configuration status is stored at once so observers see it before the
            // check finishes; any other configuration error only starts a check.
            if (cameraError.ConfigurationStatus == ConfigurationStatus.NoContact)
            {
                this.monitoredDevices.Update(serialNumber, ConnectionStatus.NoContact);
            }

            this.connectivityChecker.CheckAsync(serialNumber, CancellationToken.None).FailOnFaulted();
        }
    }
}
