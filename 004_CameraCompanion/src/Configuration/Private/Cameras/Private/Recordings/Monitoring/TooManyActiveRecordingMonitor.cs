/*
 * Keeps a per-device record of which cameras have continuous and motion recording on, fed by
 * CameraRecordSettingChanged messages. Start must be called before anything is tracked: it
 * subscribes to those messages and to camera removals. Each change updates the device's entry, and
 * a change the user made that turns recording on passes the device-wide and per-camera active
 * counts to the concurrent recordings warner. Removing a camera removes its entry from the device,
 * or drops the whole device when the device itself is gone. Both handlers share one lock, so
 * updates and removals do not run over each other.
 */
using Axis.Core.DependencyInjection;
using CameraCompanion.ApplicationStartup.Services;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.CollectionChanges;
using CameraCompanion.Recordings.Info;
using Common.Mediating;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Recordings.Monitoring
{
    /// <summary>
    /// One instance holds the map for all devices.
    /// </summary>
    [SingleInstance]
    internal class TooManyActiveRecordingMonitor : IAutoStartedPlugin
    {
        private readonly IMediator mediator;
        private readonly ICameraCollectionChangeNotifier cameraCollectionChangeNotifier;
        private readonly ICameraService cameraService;
        private readonly IConcurrentRecordingsWarner concurrentRecordingsWarner;
        private IDisposable mediatorSubscription;
        private IDisposable cameraChangedSubscription;
        /// <summary>
        /// Keyed by device serial number, so cameras on the same device share one DeviceSetting.
        /// </summary>
        private readonly ConcurrentDictionary<string, DeviceSetting> deviceRecordSettings = new ConcurrentDictionary<string, DeviceSetting>();
        /// <summary>
        /// Guards changes to the inner CameraSettings lists, which the concurrent dictionary does
        /// not protect.
        /// </summary>
        private readonly object locker = new object();

        public TooManyActiveRecordingMonitor(IMediator mediator, ICameraCollectionChangeNotifier cameraCollectionChangeNotifier, ICameraService cameraService, IConcurrentRecordingsWarner concurrentRecordingsWarner)
        {
            this.mediator = mediator;
            this.concurrentRecordingsWarner = concurrentRecordingsWarner;
            this.cameraCollectionChangeNotifier = cameraCollectionChangeNotifier;
            this.cameraService = cameraService;
        }

        public void Dispose()
        {
            mediatorSubscription?.Dispose();
            cameraChangedSubscription?.Dispose();
        }

        public void Start()
        {
            // Subscriptions made here are released in Dispose; before Start both are null, which
            // Dispose allows for.
            mediatorSubscription = mediator.DataObservable<CameraRecordSettingChanged>().Subscribe(HandleRecordSettingChanged);
            // Only removals are handled; added cameras first appear when their first record
            // setting message arrives.
            cameraChangedSubscription = cameraCollectionChangeNotifier.CameraCollectionChanges
                .Where(notification => notification.Action == CameraCollectionChangeAction.Removed)
                .Subscribe(CameraRemovedHandler);
        }

        private void CameraRemovedHandler(CameraCollectionChangeNotification cameraCollectionChangeNotification)
        {
            lock (locker)
            {
                foreach (var camera in cameraCollectionChangeNotification.Cameras)
                {
                    // If the device is still known, only this camera's entry is removed; otherwise
                    // the device's whole entry is dropped.
                    if (cameraService.TryGetDevice(camera.SerialNumber) != null)
                    {
                        if (deviceRecordSettings.TryGetValue(camera.SerialNumber, out var deviceSetting))
                        {
                            deviceSetting.RemoveCamera(camera.Id);
                        }
                    }
                    else
                    {
                        // Drops the whole device entry; a missing key is ignored.
                        deviceRecordSettings.TryRemove(camera.SerialNumber, out var _);
                    }
                }
            }
            
        }

        /// <summary>
        /// Only cameras still known to the camera service are tracked; messages for other cameras
        /// are ignored and no warning follows.
        /// </summary>
        private void HandleRecordSettingChanged(CameraRecordSettingChanged newSetting)
        {
            DeviceSetting deviceSetting = null;
            lock (locker)
            {
                if (cameraService.TryGetCamera(newSetting.CameraId, out var camera))
                {
                    // A new serial gets a DeviceSetting holding this one camera; an existing one
                    // has the camera's entry updated, or added if missing.
                    deviceSetting = deviceRecordSettings.AddOrUpdate(
                        camera.SerialNumber,
                        CreateNewDeviceSetting(newSetting),
                        (serial, setting) => UpdateDeviceSetting(setting, newSetting));
                }
            }

            // Only changes made by the user that turn recording on are checked, so turning
            // recording off or changes made by the app never warn.
            if (deviceSetting != null && newSetting.IsActive && newSetting.ChangedByUser)
            {
                // Example: camera A with continuous and motion on and camera B with motion on
                // gives 3 for the device and 2 for camera A.
                var activeRecordingsDevice = deviceSetting.GetActiveRecordingCount();
                var activeRecordingsCamera = deviceSetting.GetActiveRecordingCount(newSetting.CameraId);
                concurrentRecordingsWarner.WarnOnTooManyConcurrentRecordingsAsync(newSetting.CameraId, activeRecordingsDevice, activeRecordingsCamera);
            }
        }

        /// <summary>
        /// Calling UpdateSetting again after the constructor sets the same flag a second time, so
        /// the result is unchanged.
        /// </summary>
        private static DeviceSetting CreateNewDeviceSetting(CameraRecordSettingChanged cameraRecordSettingsChanged)
        {
            var newDeviceSetting = new DeviceSetting();
            var newCameraSetting = new CameraSetting(cameraRecordSettingsChanged);
            newCameraSetting.UpdateSetting(cameraRecordSettingsChanged);
            newDeviceSetting.CameraSettings.Add(newCameraSetting);
            return newDeviceSetting;
        }

        /// <summary>
        /// Returns the same instance after changing it in place, which is what AddOrUpdate stores.
        /// </summary>
        private static DeviceSetting UpdateDeviceSetting(DeviceSetting deviceSetting, CameraRecordSettingChanged cameraRecordSettingsChanged)
        {
            var cameraSetting = deviceSetting.CameraSettings.FirstOrDefault(cs => cs.CameraId == cameraRecordSettingsChanged.CameraId);
            if (cameraSetting == null)
            {
                cameraSetting = new CameraSetting(cameraRecordSettingsChanged);
                deviceSetting.CameraSettings.Add(cameraSetting);
            }

            cameraSetting.UpdateSetting(cameraRecordSettingsChanged);
            return deviceSetting;
        }

        private class DeviceSetting
        {
            public List<CameraSetting> CameraSettings { get; } = new List<CameraSetting>();

            /// <summary>
            /// Sum over all cameras, each adding 0 to 2.
            /// </summary>
            public uint GetActiveRecordingCount()
            {
                return (uint)CameraSettings.Sum(cs => cs.GetActiveRecordingCount());
            }

            public uint GetActiveRecordingCount(CameraId cameraId)
            {
                // An unknown camera counts as 0.
                return CameraSettings.FirstOrDefault(cs => cs.CameraId == cameraId)?.GetActiveRecordingCount() ?? 0;
            }

            public void RemoveCamera(CameraId cameraId)
            {
                var cameraSetting = CameraSettings.FirstOrDefault(cs => cs.CameraId == cameraId);
                // If the camera is not in the list, Remove gets null and nothing is removed.
                CameraSettings.Remove(cameraSetting);
            }
        }

        /// <summary>
        /// The two recording types of one camera, kept as separate flags so a change to one type
        /// leaves the other as it was.
        /// </summary>
        private class CameraSetting
        {
            private bool isContinuousActive;
            private bool isMotionActive;

            public CameraId CameraId { get; }

            public CameraSetting(CameraRecordSettingChanged setting)
            {
                CameraId = setting.CameraId;
                UpdateSetting(setting);
            }

            public void UpdateSetting(CameraRecordSettingChanged setting)
            {
                // Only motion and continuous are expected; any other type throws, and the
                // exception escapes to the message subscription.
                switch (setting.RecordingType)
                {
                    case RecordingInfoType.Motion:
                        isMotionActive = setting.IsActive;
                        break;
                    case RecordingInfoType.Continuous:
                        isContinuousActive = setting.IsActive;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(setting));
                }
            }

            public uint GetActiveRecordingCount()
            {
                // Counts each active type once, so the result is 0, 1 or 2.
                return (uint)((isContinuousActive ? 1 : 0) + (isMotionActive ? 1 : 0));
            }
        }
    }
}
