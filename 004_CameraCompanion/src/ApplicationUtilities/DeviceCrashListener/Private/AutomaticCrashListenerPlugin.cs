/*
 * Starts a crash listener for each device that joins the device collection, as long as the
 * automatic crash-listener setting is on, and disposes that listener when the device leaves.
 * Listeners are kept in a concurrent dictionary keyed by serial number. That dictionary is the
 * only state shared between the change handler and Dispose. If the setting is off, no subscription
 * is made and the dictionary stays empty.
 */
using System;
using System.Collections.Concurrent;

using Axis.Core.DependencyInjection;
using Axis.Core.Logging;

using CameraCompanion.ApplicationStartup.Services;
using CameraCompanion.Devices.CollectionChanges;

namespace CameraCompanion.ApplicationUtilities.DeviceCrashListener.Private
{
    [SingleInstance]
    internal class AutomaticCrashListenerPlugin : IAutoStartedPlugin
    {
        /// <summary>
        /// Keyed by serial number, and holds at most one listener per device.
        /// </summary>
        private readonly ConcurrentDictionary<string, ICrashListener> crashListeners = new ConcurrentDictionary<string, ICrashListener>();
        private readonly IDeviceCollectionChangeNotifier deviceCollectionChangeNotifier;
        private readonly IAutomaticCrashListenerSetting automaticCrashListenerSetting;
        /// <summary>
        /// Builds a new listener for a serial number, and is called once for each Added
        /// notification.
        /// </summary>
        private readonly Func<string, ICrashListener> crashListenerProvider;

        public AutomaticCrashListenerPlugin(IDeviceCollectionChangeNotifier deviceCollectionChangeNotifier,
            IAutomaticCrashListenerSetting automaticCrashListenerSetting,
            Func<string, ICrashListener> crashListenerProvider)
        {
            this.deviceCollectionChangeNotifier = deviceCollectionChangeNotifier;
            this.automaticCrashListenerSetting = automaticCrashListenerSetting;
            this.crashListenerProvider = crashListenerProvider;
        }

        public void Start()
        {
            // The setting is read only here, so changing it later has no effect on a plugin that
            // has already started.
            if(automaticCrashListenerSetting.Value)
            {
                Log.Info("Starting.");

                deviceCollectionChangeNotifier.DeviceCollectionChanges.Subscribe(HandleDeviceCollectionChanged);
            }
        }

        public void Dispose()
        {
            foreach (var crashListener in crashListeners.Values)
            {
                crashListener.Dispose();
            }
        }

        private void HandleDeviceCollectionChanged(DeviceCollectionChangeNotification deviceChangedNotification)
        {
            var serialNumber = deviceChangedNotification.SerialNumber;

            if (deviceChangedNotification.Action == DeviceCollectionChangeAction.Added)
            {
                var devicePropertyListener = crashListenerProvider(serialNumber);
                // A repeated Added for a serial that is already tracked makes TryAdd fail. The new
                // listener is then disposed without being started, and the running listener stays
                // in place.
                var added = crashListeners.TryAdd(serialNumber, devicePropertyListener);
                if (added)
                {
                    devicePropertyListener.Start();
                }
                else
                {
                    devicePropertyListener.Dispose();
                }
            }
            else if (deviceChangedNotification.Action == DeviceCollectionChangeAction.Removed)
            {
                // A Removed notification for an untracked serial is ignored.
                var removed = crashListeners.TryRemove(serialNumber, out var devicePropertyListener);
                if (removed)
                {
                    devicePropertyListener.Dispose();
                }
            }
        }
    }
}
