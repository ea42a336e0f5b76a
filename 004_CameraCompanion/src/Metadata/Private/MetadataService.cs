/*
 * Keeps one metadata filter thread per device and reconnects it when it stops. A device being
 * added gets a thread after a fixed wait. When a thread stops, its serial goes into a blocking
 * collection. A single long-running consumer reads it and uses the device's error count to decide
 * whether, and how soon, to check the connection and rebuild the thread. Error events raise that
 * count. A connection returning to Ok clears the count and rebuilds at once, while password
 * changes and resuming from sleep rebuild every existing thread.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.Core.Threading;
using Axis.MediaStreaming;
using CameraCompanion.ApplicationStartup.Services;
using CameraCompanion.Common.Delay;
using CameraCompanion.Devices;
using CameraCompanion.Devices.CollectionChanges;
using CameraCompanion.Devices.Credentials;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Sites.Access.Password;
using Microsoft.Win32;

namespace CameraCompanion.Metadata.Private
{
    [SingleInstance]
    internal class MetadataService : IAutoStartedPlugin, IDisposable
    {
        /// <summary>
        /// Wait after a resume from sleep before all threads are rebuilt.
        /// </summary>
        private const int MillisecondDelayBeforeReconnectingWhenResumingFromSleep = 5000;
        /// <summary>
        /// Seconds a queued reconnect waits once a device has more than UndelayedAttempts errors.
        /// </summary>
        private const int ErrorDelaySeconds = 10;
        /// <summary>
        /// A device with more counted errors than this is no longer reconnected by the consumer.
        /// The count is cleared by the connection returning to Ok, by a valid authentication check
        /// during maintenance, or by removing the device.
        /// </summary>
        private const int MaxAttempts = 10;
        /// <summary>
        /// Error counts up to this value reconnect without delay.
        /// </summary>
        private const int UndelayedAttempts = 2;
        /// <summary>
        /// Wait after a device is added before its metadata stream is opened.
        /// </summary>
        private const int SecondsDelayedBeforeListeningToMetadataStream = 20;

        private readonly IDeviceCollectionChangeNotifier deviceCollectionChangeNotifier;
        private readonly IFilterThreadRepository filterThreadRepository;
        private readonly IFilterThreadCreator filterChainCreator;
        private readonly IChangePasswordService changePasswordService;
        private readonly IConnectionStatusService connectionStatusService;
        private readonly IMetadataServiceStateMediator metadataServiceStateMediator;
        private readonly IDelayService delayService;
        private readonly IDeviceFactory deviceFactory;
        private readonly IDeviceService deviceService;
        private readonly IAuthenticationService authenticationService;

        /// <summary>
        /// Serializes remove-and-recreate, so concurrent rebuilds, of any device, run one at a
        /// time.
        /// </summary>
        private readonly AsyncLock filterThreadLock = new AsyncLock();
        /// <summary>
        /// Serials whose thread stopped; HandleFilterThreadStopped fills it and
        /// CreateFilterThreadConsumer drains it.
        /// </summary>
        private readonly BlockingCollection<string> createFilterThreadCollection = new BlockingCollection<string>();
        /// <summary>
        /// Error count per serial; error events raise it and the consumer reads it to choose a
        /// delay or to skip.
        /// </summary>
        private readonly ConcurrentDictionary<string, int> errors = new ConcurrentDictionary<string, int>();

        private Task createFilterThreadTask;
        private bool isDisposed;

        public MetadataService(
            IDeviceCollectionChangeNotifier deviceCollectionChangeNotifier,
            IFilterThreadRepository filterThreadRepository,
            IFilterThreadCreator filterChainCreator,
            IChangePasswordService changePasswordService,
            IConnectionStatusService connectionStatusService,
            IMetadataServiceStateMediator metadataServiceStateMediator,
            IDelayService delayService,
            IDeviceFactory deviceFactory,
            IDeviceService deviceService,
            IAuthenticationService authenticationService)
        {
            this.deviceCollectionChangeNotifier = deviceCollectionChangeNotifier;
            this.filterThreadRepository = filterThreadRepository;
            this.filterChainCreator = filterChainCreator;
            this.changePasswordService = changePasswordService;
            this.connectionStatusService = connectionStatusService;
            this.metadataServiceStateMediator = metadataServiceStateMediator;
            this.delayService = delayService;
            this.deviceFactory = deviceFactory;
            this.deviceService = deviceService;
            this.authenticationService = authenticationService;
        }

        public void Start()
        {
            Log.Context(() =>
            {
                Log.Info("Starting metadata service");
                
                // The consumer runs until the queue is completed in Dispose.
                createFilterThreadTask = LongRunningTask.Run(CreateFilterThreadConsumer);

                deviceCollectionChangeNotifier.DeviceCollectionChanges.Subscribe(HandleDeviceCollectionChanged);

                // Only transitions to Ok that do not come from InMaintenance trigger a reset and
                // rebuild.
                connectionStatusService.ConnectionStatusChanged.Where(notification =>
                        notification.NewStatus == ConnectionStatus.Ok && notification.OldStatus != ConnectionStatus.InMaintenance)
                    .Subscribe(notification => 
                        HandleConnectionStatusChangedToOk(notification.SerialNumber));

                changePasswordService.PasswordChanged += HandlePasswordChanged;

                SystemEvents.PowerModeChanged += HandlePowerModeChanged;
            });
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                // Threads are removed before the queue is completed. RemoveFilterThread detaches
                // the Stopped handler first, so these removals queue no reconnects.
                if (disposing && createFilterThreadCollection != null)
                {
                    foreach (var serialNumber in deviceService.GetSerialNumbers())
                    {
                        RemoveFilterThread(serialNumber);
                    }

                    // After CompleteAdding, Take throws once the queue is empty, which ends the
                    // consumer loop. The task is awaited before the collection is disposed, so
                    // Take never runs on a disposed collection.
                    createFilterThreadCollection.CompleteAdding();
                    createFilterThreadTask?.Wait();
                    createFilterThreadCollection.Dispose();
                }

                isDisposed = true;
            }
        }

        private void CreateFilterThreadConsumer()
        {
            Log.Info("Create metadata filter thread consumer running.");
            
            while (true)
            {
                try
                {
                    var serialNumber = createFilterThreadCollection.Take();
                    // HandleFilterThreadStopped queues the serial even when the sender is unknown,
                    // so null or empty entries are dropped here.
                    if (string.IsNullOrEmpty(serialNumber))
                    {
                        continue;
                    }

                    int undelayedAttempts, attempts;
                    // The variable holds a delay in seconds. Example: no count or a count of 2
                    // gives 0; a count of 3 gives ErrorDelaySeconds, 10.
                    undelayedAttempts = errors.TryGetValue(serialNumber, out attempts) && attempts > UndelayedAttempts ? ErrorDelaySeconds : 0;

                    // Counts of 11 or more stop reconnection for that device; the queued serial is
                    // dropped.
                    if (errors.TryGetValue(serialNumber, out attempts) && attempts > MaxAttempts)
                    {
                        continue;
                    }

                    // Not awaited, so the consumer returns to Take at once and delays for
                    // different devices run side by side.
                    Task.Delay(TimeSpan.FromSeconds(undelayedAttempts)).
                        ContinueWith(_ => HandleFilterThreadErrorAsync(serialNumber)).
                        FailOnFaulted();
                }
                catch (InvalidOperationException)
                {
                    // This is the normal exit, reached after CompleteAdding once the queue is
                    // empty.
                    break;
                }
            }
            Log.Info("Create metadata filter thread consumer stopped.");
        }

        private void HandleDeviceCollectionChanged(DeviceCollectionChangeNotification deviceChangedNotification)
        {
            // Added devices get a thread after a fixed wait; removed devices lose both their
            // thread and their error count.
            if (deviceChangedNotification.Action == DeviceCollectionChangeAction.Added)
            {
                AddFilterThreadForAddedDevicesAsync(deviceChangedNotification.SerialNumber).FailOnFaulted();
            }
            else if (deviceChangedNotification.Action == DeviceCollectionChangeAction.Removed)
            {
                errors.TryRemove(deviceChangedNotification.SerialNumber, out _);
                RemoveFilterThread(deviceChangedNotification.SerialNumber);
            }
        }

        private async Task AddFilterThreadForAddedDevicesAsync(string serialNumber)
        {
            await delayService.WaitAsync(TimeSpan.FromSeconds(SecondsDelayedBeforeListeningToMetadataStream));

            // An existing thread for the serial is left alone.
            if (DoesNotExistInRepository(serialNumber))
            {
                await StartFilterThreadAsync(serialNumber);
            }
        }

        /// <summary>
        /// A null result from a failed creation is skipped, so nothing is started.
        /// </summary>
        private async Task StartFilterThreadAsync(string serialNumber)
        {
            (await AddFilterThreadAsync(serialNumber))?.Start();
        }

        private void RemoveFilterThread(string serialNumber)
        {
            var filterThread = filterThreadRepository.GetFilterThread(serialNumber);
            if (filterThread == null)
            {
                return;
            }

            // Handlers are detached before Interrupt, so any event the interrupted thread raises
            // afterwards neither queues a reconnect nor counts an error.
            filterThread.ErrorOccurred -= HandleFilterThreadError;
            filterThread.Stopped -= HandleFilterThreadStopped;
            filterThread.Started -= HandleFilterThreadStarted;

            filterThread.Interrupt();

            filterThreadRepository.RemoveFilterThread(serialNumber);
            Log.Info($"Stopped streaming metadata for {serialNumber}");
        }

        /// <summary>
        /// Rebuilds every device thread currently stored in the repository.
        /// </summary>
        private void HandlePasswordChanged(object sender, PasswordChangedEventArgs e)
        {
            RecreateFilterThreads();
        }

        private void HandlePowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            if (e.Mode == PowerModes.Resume)
            {
                RecreateFilterThreadsAfterSleepAsync().FailOnFaulted();
            }
        }

        /// <summary>
        /// Waits 5000 ms before rebuilding.
        /// </summary>
        private async Task RecreateFilterThreadsAfterSleepAsync()
        {
            await delayService.WaitAsync(TimeSpan.FromMilliseconds(MillisecondDelayBeforeReconnectingWhenResumingFromSleep));

            RecreateFilterThreads();
        }

        private void RecreateFilterThreads()
        {
            foreach (var serialNumber in deviceService.GetSerialNumbers())
            {
                // Each rebuild runs on its own; filterThreadLock makes them take turns.
                RecreateFilterThreadIfExistsAsync(serialNumber).FailOnFaulted();
            }
        }

        private void HandleConnectionStatusChangedToOk(string serialNumber)
        {
            // Devices not in the site are ignored. For the others, the count is reset first so the
            // consumer again reconnects without delay.
            if (deviceService.IsInSite(serialNumber))
            {
                RemoveErrors(serialNumber);
                RecreateFilterThreadIfExistsAsync(serialNumber).FailOnFaulted();
            }
        }

        private void RemoveErrors(string serialNumber)
        {
            if (errors.TryGetValue(serialNumber, out var _))
            {
                errors.TryRemove(serialNumber, out _);
            }
        }

        /// <summary>
        /// Only a serial that currently has a stored thread is rebuilt. The check runs outside the
        /// lock, removal and creation run inside it, and Start runs after the lock is released.
        /// </summary>
        private async Task RecreateFilterThreadIfExistsAsync(string serialNumber)
        {
            if (ExistsInRepository(serialNumber))
            {
                IFilterThread newFilterThread;
                using (await filterThreadLock.LockAsync(CancellationToken.None))
                {
                    Log.Info($"Reconnecting metadata stream for {serialNumber}");

                    RemoveFilterThread(serialNumber);
                    newFilterThread = await AddFilterThreadAsync(serialNumber);
                }
                if (newFilterThread != null)
                {
                    newFilterThread.Start();
                }
            }
        }

        /// <summary>
        /// Creates the device and its thread and stores it, but does not start it; callers call
        /// Start. Only FilterThreadCreationException is caught: it returns null with nothing
        /// stored, so ExistsInRepository is false for that serial afterwards. Other exceptions
        /// propagate.
        /// </summary>
        private async Task<IFilterThread> AddFilterThreadAsync(string serialNumber)
        {
            IFilterThread newFilterThread = null;
            try
            {   var device = deviceFactory.Create(serialNumber);

                newFilterThread = await filterChainCreator.CreateFilterThreadAsync(device);

                filterThreadRepository.StoreFilterThread(serialNumber, newFilterThread);

                // Handlers are attached after storing, so their TryGetDeviceSerial lookup can
                // resolve the sender; they are in place before the caller starts the thread.
                newFilterThread.ErrorOccurred += HandleFilterThreadError;
                newFilterThread.Stopped += HandleFilterThreadStopped;
                newFilterThread.Started += HandleFilterThreadStarted;
            }
            catch (FilterThreadCreationException ex)
            {
                Log.Warn($"Failed to create metadata stream for {serialNumber}: {ex}");
            }

            return newFilterThread;
        }

        /// <summary>
        /// Unknown senders are ignored; a known one reports its device's stream as running.
        /// </summary>
        private void HandleFilterThreadStarted(object sender, EventArgs e)
        {
            var serialNumber = filterThreadRepository.TryGetDeviceSerial((IFilterThread)sender);
            if (!string.IsNullOrEmpty(serialNumber))
            {
                Log.Info($"Started streaming metadata for {serialNumber}");
                metadataServiceStateMediator.NotifyStateChanged(serialNumber, true);
            }
        }

        private void HandleFilterThreadStopped(object sender, EventArgs eventArgs)
        {
            var serialNumber = filterThreadRepository.TryGetDeviceSerial((IFilterThread)sender);

            if (string.IsNullOrWhiteSpace(serialNumber))
            {
                Log.Info("Unknown filter thread stopped.");
            }

            // Once disposed, the queue is disposed too, so nothing is added.
            if (!isDisposed)
            {
                createFilterThreadCollection.Add(serialNumber);
            }

            if (!string.IsNullOrWhiteSpace(serialNumber))
            {
                metadataServiceStateMediator.NotifyStateChanged(serialNumber, false);  
            }
        }

        /// <summary>
        /// Only counts errors; reconnection happens when the thread stops and its serial passes
        /// through the consumer. Example: the first error stores 1, the next stores 2.
        /// </summary>
        private void HandleFilterThreadError(object sender, ErrorOccurredEventArgs e)
        {
            var serialNumber = filterThreadRepository.TryGetDeviceSerial((IFilterThread)sender);

            if (string.IsNullOrEmpty(serialNumber))
            {
                Log.Warn("An error occurred with metadata stream: {0}", e.Error);
                return;
            }

            // Errors during maintenance are still counted; only the warning is suppressed.
            if (connectionStatusService.GetStatus(serialNumber) != ConnectionStatus.InMaintenance)
            {
                Log.Warn($"An error occurred with the metadata stream on device: {serialNumber}, error {e.Error}");
            }

            if (errors.TryGetValue(serialNumber, out var attempts))
            {
                errors.TryUpdate(serialNumber, attempts + 1, attempts);
            }
            else
            {
                errors.TryAdd(serialNumber, 1);
            }
        }

        /// <summary>
        /// Runs from the consumer after its delay. A refreshed InMaintenance status with valid
        /// authentication clears the count. Ok or InMaintenance then rebuilds the thread if one is
        /// stored, and any other status leaves the device without a rebuild from this path.
        /// </summary>
        private async Task HandleFilterThreadErrorAsync(string serialNumber)
        {
            var status =
                await connectionStatusService.GetRefreshedStatusAsync(serialNumber, CancellationToken.None);

            if (status == ConnectionStatus.InMaintenance)
            {
                if (await authenticationService.IsAuthenticationValidAsync(serialNumber, CancellationToken.None))
                {
                    RemoveErrors(serialNumber);
                }
            }
            //// If the error come from the metadata stream and the device is connected, we should reconnect it
            if (status == ConnectionStatus.Ok || status == ConnectionStatus.InMaintenance)
            {
                await RecreateFilterThreadIfExistsAsync(serialNumber);
            }
        }

        private bool ExistsInRepository(string serialNumber)
        {
            return filterThreadRepository.GetFilterThread(serialNumber) != null;
        }

        private bool DoesNotExistInRepository(string serialNumber)
        {
            return !(ExistsInRepository(serialNumber));
        }
    }
}
