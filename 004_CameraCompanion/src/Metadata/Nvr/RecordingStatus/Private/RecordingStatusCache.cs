/*
 * Keeps, per device serial number, the latest recording status reported for each of its action
 * rules, and answers whether a device has an error on one of its enabled rules. Notifications
 * arrive through a subscription made in the constructor. Each is mapped from its action rule name
 * to a device serial and then stored or removed under one lock. An Error status also requests
 * validation of the whole device through its first camera. Removing a device drops its entries,
 * and HasErrorAsync reads the same dictionary under the same lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using CameraCompanion.ApplicationStartup.Services;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.Validators;
using CameraCompanion.Devices.CollectionChanges;
using CameraCompanion.Recordings.ActionRules;

namespace CameraCompanion.Metadata.Nvr.RecordingStatus.Private
{
    [SingleInstance]
    internal class RecordingStatusCache : IRecordingStatusCache, IAutoStartedPlugin, IDisposable
    {
        /// <summary>
        /// Passed to every validation request published on an Error status; the value is fixed at
        /// true.
        /// </summary>
        private const bool ValidateEntireDevice = true;

        /// <summary>
        /// Guards latestStreamStateNotifications, which notification callbacks and HasErrorAsync
        /// callers can reach at the same time.
        /// </summary>
        private readonly object locker = new object();
        /// <summary>
        /// Keyed by device serial; each value holds the latest notification per action rule name.
        /// An entry stays only while at least one rule status is stored for it.
        /// </summary>
        private readonly Dictionary<string, DeviceRecordingStatus> latestStreamStateNotifications =
            new Dictionary<string, DeviceRecordingStatus>();
        private readonly ICameraService cameraService;
        private readonly IRecordActionRuleNameBuilder recordActionRuleNameBuilder;
        private readonly IValidationRequestedPublisher validationRequestedPublisher;
        private readonly IActionRuleCache actionRuleCache;
        private readonly IDisposable subscription;
        private readonly IDisposable deviceRemovedSubscription;

        public RecordingStatusCache(
            IRecordingStatusNotifier streamStateNotifier,
            ICameraService cameraService,
            IRecordActionRuleNameBuilder recordActionRuleNameBuilder,
            IValidationRequestedPublisher validationRequestedPublisher,
            IActionRuleCache actionRuleCache,
            IDeviceCollectionChangeNotifier deviceCollectionChangeNotifier)
        {
            this.cameraService = cameraService;
            this.recordActionRuleNameBuilder = recordActionRuleNameBuilder;
            this.validationRequestedPublisher = validationRequestedPublisher;
            this.actionRuleCache = actionRuleCache;

            // Subscriptions start in the constructor, not in Start, so notifications are cached
            // from the moment the instance is built; Dispose ends both.
            subscription = streamStateNotifier.StorageRecordingStatusChanged.Subscribe(HandleStreamStateChange);
            deviceRemovedSubscription =
                deviceCollectionChangeNotifier.DeviceCollectionChanges
                    .Where(n => n.Action == DeviceCollectionChangeAction.Removed)
                    .Subscribe(HandleDeviceRemoved);
        }

        public async Task<bool> HasErrorAsync(string serialNumber)
        {
            // Rule names are fetched before the lock is taken, since a lock cannot span an await.
            // The Where and Select are lazy and are enumerated inside HasAnyErrors, once per
            // stored Error notification.
            var enabledActionRules = (await actionRuleCache.GetActionRulesAsync(serialNumber)).Where(rule => rule.IsEnabled).Select(rule2 => rule2.Name);
            lock (locker)
            {
                Parameter.RequiresNotNullOrWhiteSpace(serialNumber);

                // A serial with no cached entry counts as error-free: only a log line is written
                // and false is returned.
                if (latestStreamStateNotifications.TryGetValue(serialNumber, out var notification))
                {
                    return notification.HasAnyErrors(enabledActionRules);
                }

                Log.Info($"No notification available for {serialNumber}.");
                return false;
            }
        }

        public void Start()
        {
        }

        public void Dispose()
        {
            subscription.Dispose();
            deviceRemovedSubscription.Dispose();
        }

        private void HandleStreamStateChange(RecordingStatusNotification notification)
        {
            // Notifications whose action rule name does not map back to a device serial are
            // ignored entirely.
            if (recordActionRuleNameBuilder.TryGetDeviceFromTunneledActionRuleName(
                notification.ActionRuleName,
                out var deviceSerialNumber))
            {
                Log.Info($"Change {deviceSerialNumber}. {notification.ActionRuleName} status: {notification.Status}.");

                UpdateCacheWithNotification(deviceSerialNumber, notification);

                var cameras = cameraService.GetCamerasForDevice(deviceSerialNumber);
                // Validation is requested only for Error statuses and only when the device has at
                // least one camera; the first camera's id is sent.
                if (cameras.Any() && notification.Status == StorageRecordingStatus.Error)
                {
                    validationRequestedPublisher.Publish(
                        cameras.First().Id,
                        deviceSerialNumber,
                        ValidateEntireDevice);
                }
            }
        }

        /// <summary>
        /// The whole read-modify-write runs under locker. Example: device D holds rules A and B;
        /// Deleted for A leaves B, then Deleted for B empties D and drops it from the dictionary.
        /// </summary>
        private void UpdateCacheWithNotification(string serialNumber, RecordingStatusNotification notification)
        {
            lock (locker)
            {
                var deviceStatus = GetStatusFor(serialNumber);

                if (notification.Status == StorageRecordingStatus.Deleted)
                {
                    deviceStatus.Remove(notification);

                    if (!deviceStatus.Any())
                    {
                        latestStreamStateNotifications.Remove(serialNumber);
                    } 
                }
                else
                {
                    deviceStatus.AddOrUpdate(notification);
                }
            }
        }

        /// <summary>
        /// Caller must hold locker. An unknown serial gets a new empty status stored, which is why
        /// a Deleted notification for an unknown device is followed by the emptiness check that
        /// removes it again.
        /// </summary>
        private DeviceRecordingStatus GetStatusFor(string serialNumber)
        {
            if (latestStreamStateNotifications.TryGetValue(serialNumber, out var status))
            {
                return status;
            }
            
            var deviceStatus = new DeviceRecordingStatus();
            latestStreamStateNotifications.Add(serialNumber, deviceStatus);
            return deviceStatus;
        }

        /// <summary>
        /// Only Removed changes reach here, filtered in the constructor.
        /// </summary>
        private void HandleDeviceRemoved(DeviceCollectionChangeNotification notification)
        {
            lock (locker)
            {
                latestStreamStateNotifications.Remove(notification.SerialNumber);
            }
        }

        private class DeviceRecordingStatus
        {
            private readonly Dictionary<string, RecordingStatusNotification> recordingStatusPerActionRule =
                new Dictionary<string, RecordingStatusNotification>();

            /// <summary>
            /// True only when a stored notification has Error status and its rule is among the
            /// enabled names. Example: stored A=Error, B=Ok with enabled {B} gives false; enabled
            /// {A, B} gives true.
            /// </summary>
            public bool HasAnyErrors(IEnumerable<string> enabledActionRules)
            {
                return recordingStatusPerActionRule.Values.Any(n => n.Status == StorageRecordingStatus.Error && enabledActionRules.Any(rule => rule == n.ActionRuleName));
            }

            public void AddOrUpdate(RecordingStatusNotification recordingStatusNotification)
            {
                // A rule holds at most one entry, so a later notification overwrites the earlier
                // one.
                recordingStatusPerActionRule[recordingStatusNotification.ActionRuleName] = recordingStatusNotification;
            }

            public void Remove(RecordingStatusNotification recordingStatusNotification)
            {
                recordingStatusPerActionRule.Remove(recordingStatusNotification.ActionRuleName);
            }

            public bool Any()
            {
                return recordingStatusPerActionRule.Any();
            }
        }
    }
}
