/*
 * Keeps a per-camera list of disk recording states for one device and answers lookups for a single
 * camera and disk. It also replaces entries when fresh status data or storage disruption
 * notifications arrive. Every read and write takes the same lock, so lookups and updates on the
 * lists do not interleave. When disk retrieval failed at construction, every lookup reports a
 * storage error instead of using the lists.
 */
using Axis.Core.Contracts;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Metadata.StorageDisruptionEvent;
using System.Collections.Generic;
using System.Linq;

namespace CameraCompanion.Recordings.Cache
{
    public class DeviceRecordingStatus
    {
        /// <summary>
        /// The dictionary is supplied by the caller and used directly, not copied. Cameras missing
        /// from it are never added later, so updates for them are ignored.
        /// </summary>
        private readonly Dictionary<CameraId, List<CameraRecordingStatus>> deviceRecordingStatusList;

        /// <summary>
        /// Fixed at construction. When false, TryGetDiskRecordingInfo never reads the dictionary.
        /// </summary>
        private readonly bool successfullyRetrievedDisks;

        private readonly object locker = new object();

        public DeviceRecordingStatus(
            Dictionary<CameraId,
            List<CameraRecordingStatus>> deviceRecordingStatusList,
            bool successfullyRetrievedDisks)
        {
            this.deviceRecordingStatusList = deviceRecordingStatusList;
            this.successfullyRetrievedDisks = successfullyRetrievedDisks;
        }

        public CameraRecordingStatus TryGetDiskRecordingInfo(CameraId cameraId, string diskId)
        {
            lock (this.locker)
            {
                // Builds a status for any camera and disk, even unknown ones, with no oldest
                // recording and the error flag set. A whitespace disk id would still fail the
                // CameraRecordingStatus check.
                if (!this.successfullyRetrievedDisks)
                {
                    return new CameraRecordingStatus(cameraId, diskId, null, true);
                }

                if (this.deviceRecordingStatusList.TryGetValue(cameraId, out List<CameraRecordingStatus> diskRecordingInfos))
                {
                    // Matches on disk id only. Returns null when the camera is known but has no
                    // entry for this disk.
                    return diskRecordingInfos.FirstOrDefault(info => info.DiskId == diskId);
                }

                // An unknown camera also yields null, so callers must handle null in both cases.
                return null;
            }
        }

        /// <summary>
        /// Replaces the camera's entry for the same disk id with the given status. If no entry
        /// exists, it simply appends one.
        /// </summary>
        internal void UpdateDiskRecordingInfo(CameraId cameraId, CameraRecordingStatus diskRecordingInfo)
        {
            lock (this.locker)
            {
                if (this.deviceRecordingStatusList.TryGetValue(cameraId, out List<CameraRecordingStatus> diskRecordingInfos))
                {
                    var existingDiskInfoToRemove = diskRecordingInfos.FirstOrDefault(d => d.DiskId == diskRecordingInfo.DiskId);
                    // When no entry matched, this removes null, which finds nothing and leaves the
                    // list unchanged.
                    diskRecordingInfos.Remove(existingDiskInfoToRemove);
                    diskRecordingInfos.Add(diskRecordingInfo);
                }
            }
        }

        internal void UpdateDiskRecordingInfo(CameraId cameraId, StorageDisruptionNotification notification)
        {
            lock (this.locker)
            {
                string diskId = notification.DiskId;
                // Any state other than Disruption clears the error flag for the disk.
                bool hasStorageError = notification.StorageState == StorageState.Disruption;

                if (this.deviceRecordingStatusList.TryGetValue(cameraId, out List<CameraRecordingStatus> diskRecordingInfoList))
                {
                    var existingDiskInfoToRemove = diskRecordingInfoList.FirstOrDefault(d => d.DiskId == diskId);
                    diskRecordingInfoList.Remove(existingDiskInfoToRemove);
                    // The previous oldest-recording time is carried over, so a notification
                    // changes only the error flag. With no previous entry it is null.
                    diskRecordingInfoList.Add(new CameraRecordingStatus(
                        cameraId,
                        diskId,
                        existingDiskInfoToRemove?.OldestRecording,
                        hasStorageError));
                }
            }
        }
    }
}
