/*
 * Tracks the serial numbers of non-camera devices from device-collection changes and runs a
 * refresh configuration on them. The constructor subscribes to change notifications and keeps only
 * those whose serial is in the stored non-camera list. Added inserts a serial into the set and
 * Removed drops it. Refreshes go through the configuration service with the refresh operation, and
 * devices whose configuration status is Loading are skipped.
 */
using Axis.Core.DependencyInjection;
using CameraCompanion.Cameras.Status;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Configuration.Operations;
using CameraCompanion.Devices.CollectionChanges;
using CameraCompanion.Devices.Refresh;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace CameraCompanion.NonCameraDevices.Private
{
    [SingleInstance]
    internal class NonCamerasCacheRefresher : INonCamerasCacheRefresher
    {
        /// <summary>
        /// Written only by HandleDeviceCollectionChanged, under synchObject.
        /// </summary>
        private readonly HashSet<string> nonCameraDeviceSerialNumbers = new HashSet<string>();
        private readonly object synchObject = new object();
        private readonly IConfigurationService configurationService;
        private readonly IRefreshDeviceOperation refreshDeviceOperation;
        private readonly IConfigurationStatusService configurationStatusService;

        public NonCamerasCacheRefresher(
           IDeviceCollectionChangeNotifier deviceCollectionChangeNotifier,
            INonCameraDeviceSettingService nonCameraDeviceSettingService,
            IConfigurationService configurationService,
            IRefreshDeviceOperation refreshDeviceOperation,
            IConfigurationStatusService configurationStatusService)
        {
            this.configurationService = configurationService;
            this.refreshDeviceOperation = refreshDeviceOperation;
            this.configurationStatusService = configurationStatusService;

            // The filter calls TryGetDevice for each notification, so changes for serials missing
            // from the stored non-camera list never reach the handler.
            deviceCollectionChangeNotifier.DeviceCollectionChanges
                .Where(n => nonCameraDeviceSettingService.TryGetDevice(n.SerialNumber, out _))
                .Subscribe(HandleDeviceCollectionChanged);
        }

        public bool HasDevicesToRefresh()
        {
            // True when at least one tracked serial is not currently in the Loading state.
            return nonCameraDeviceSerialNumbers
                .Where(HasValidConfigurationStatus)
                .Any();
        }

        public Task RefreshValidDevicesAsync()
        {
            // Starts one refresh per tracked serial that passes the status check. The task
            // completes when all of them finish, and completes at once when the list is empty.
            return Task.WhenAll(
                                nonCameraDeviceSerialNumbers
                                .Where(HasValidConfigurationStatus)
                                .Select(RefreshAsync)
                                .ToList());
        }

        public Task RefreshAsync(string serialNumber)
        {
            // A serial that is not tracked here gets an already-completed task, so calling this
            // for a camera does nothing.
            if (nonCameraDeviceSerialNumbers.Contains(serialNumber))
            {
                return configurationService.ConfigureDeviceAsync(
                    serialNumber,
                    Actions.DoNothing,
                    refreshDeviceOperation);
            }
            else
            {
                return Task.CompletedTask;
            }
        }

        private void HandleDeviceCollectionChanged(DeviceCollectionChangeNotification deviceCollectionChangeNotification)
        {
            lock (synchObject)
            {
                // Other actions, such as Adding and Updated, match no case and leave the set
                // unchanged.
                switch (deviceCollectionChangeNotification.Action)
                {
                    case DeviceCollectionChangeAction.Added:
                        // HashSet.Add ignores a serial that is already present, so a repeated
                        // Added keeps one entry.
                        nonCameraDeviceSerialNumbers.Add(deviceCollectionChangeNotification.SerialNumber);
                        break;

                    case DeviceCollectionChangeAction.Removed:
                        nonCameraDeviceSerialNumbers.Remove(deviceCollectionChangeNotification.SerialNumber);
                        break;
                }
            }
        }

        private bool HasValidConfigurationStatus(string serialNumber)
        {
            // A serial with no current status notification is treated as Unknown.
            var status = configurationStatusService.TryGetCurrentStatus(serialNumber, out var statusNotification)
                ? statusNotification.Status
                : ConfigurationStatus.Unknown;
            // Every status except Loading passes, Unknown included: Loading gives false, while
            // Unknown or any other status gives true.
            return status != ConfigurationStatus.Loading
                    || status == ConfigurationStatus.Unknown;
        }
    }
}
