/*
 * Keeps one checker thread per device serial number for as long as the device is in the
 * collection. Start subscribes to collection changes: an Added change creates and starts a thread,
 * and a Removing change stops it and drops it. The dictionary of threads is shared between these
 * callbacks and teardown, so every read or change of it happens under syncLock. Every thread gets
 * this class's token as its parent token. Dispose ends both subscriptions and then stops all
 * remaining threads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using Axis.Core.DependencyInjection;
using CameraCompanion.ApplicationStartup.Services;
using CameraCompanion.Devices.CollectionChanges;
using Axis.Core.Logging;

namespace CameraCompanion.Devices.DeviceConnection.Private
{
    [SingleInstance]
    internal class PeriodicConnectivityChecker : IPeriodicConnectivityChecker, IAutoStartedPlugin, IDisposable
    {
        private readonly Func<CheckerThreadParameters, ICheckerThread> checkerThreadProvider;
        private readonly IDeviceCollectionChangeNotifier deviceCollectionChangeNotifier;
        /// <summary>
        /// Keyed by serial number; Dictionary.Add throws when an Added change repeats a serial
        /// number that is still present.
        /// </summary>
        private readonly Dictionary<string, ICheckerThread> checkerThreads;
        /// <summary>
        /// Parent token handed to every checker thread through CheckerThreadParameters.
        /// </summary>
        private readonly CancellationTokenSource cts = new CancellationTokenSource();
        private readonly object syncLock = new object();
        private IDisposable deviceAddedSubscription;
        private IDisposable deviceRemovingSubscription;
        
        public PeriodicConnectivityChecker(Func<CheckerThreadParameters, ICheckerThread> checkerThreadProvider, IDeviceCollectionChangeNotifier deviceCollectionChangeNotifier)
        {
            this.checkerThreadProvider = checkerThreadProvider;
            this.deviceCollectionChangeNotifier = deviceCollectionChangeNotifier;
            checkerThreads = new Dictionary<string, ICheckerThread>();
        }

        public void Start()
        {
            Log.Info("Starting Periodic Connectivity Checker.");
            deviceAddedSubscription = deviceCollectionChangeNotifier.DeviceCollectionChanges
                .Where(change => change.Action == DeviceCollectionChangeAction.Added)
                .Select(change => change.SerialNumber)
                .Subscribe(Add);

            deviceRemovingSubscription = deviceCollectionChangeNotifier.DeviceCollectionChanges
                .Where(change => change.Action == DeviceCollectionChangeAction.Removing)
                .Select(change => change.SerialNumber)
                .Subscribe(Remove);
        }

        public void Dispose()
        {
            this.cts.Dispose();
            // The subscriptions are disposed before RemoveAll, so change callbacks stop arriving
            // before the remaining threads are stopped.
            deviceAddedSubscription?.Dispose();
            deviceRemovingSubscription?.Dispose();
            RemoveAll();
        }

        private void Add(string serialNumber)
        {
            lock (syncLock)
            {
                Log.Info($"Adding {serialNumber} to periodic connectivity checker.");

                // The thread is created and started inside the lock, so a Removing change for the
                // same serial number waits until the thread is both running and in the dictionary.
                var checkerThread = checkerThreadProvider(new CheckerThreadParameters(serialNumber, cts.Token));
                checkerThread.Start();

                checkerThreads.Add(serialNumber, checkerThread);
            }

            Log.Info($"Added {serialNumber} to periodic connectivity checker.");
        }

        private void RemoveAll()
        {
            Log.Info($"Removing all devices from periodic connectivity checker.");

            KeyValuePair<string, ICheckerThread>[] copyOfCheckerThreads;
            lock (syncLock)
            {
                // Snapshot taken under the lock; Remove takes the lock itself for each entry, and
                // iterating the copy avoids changing the dictionary while it is enumerated.
                copyOfCheckerThreads = checkerThreads.ToArray();
            }

            foreach (var thread in copyOfCheckerThreads)
            {
                Remove(thread.Key);
            }
            Log.Info($"Removed all devices from periodic connectivity checker.");
        }

        private void Remove(string serialNumber)
        {
            Log.Info($"Removing {serialNumber} from periodic connectivity checker.");

            lock (syncLock)
            {
                // A serial number that is not present is skipped, so a Removing change for a
                // device already removed by RemoveAll, or never added, only logs.
                if (checkerThreads.TryGetValue(serialNumber, out ICheckerThread checkerThread))
                {
                    checkerThread.Stop();
                    checkerThreads.Remove(serialNumber);
                }
            }

            Log.Info($"Removed {serialNumber} from periodic connectivity checker.");
        }
    }
}
