/*
 * Holds one camera's recording state on one disk: which disk it is, when its oldest recording
 * starts if that is known, and whether the disk reports a storage error.
 */
using Axis.Core.Contracts;
using CameraCompanion.Cameras;
using System;

namespace CameraCompanion.Recordings.Cache
{
    public class CameraRecordingStatus
    {
        internal CameraRecordingStatus(
            CameraId cameraId,
            string diskId,
            DateTime? oldestRecording,
            bool hasStorageError)
        {
            // A null or whitespace disk id is checked for here, because DeviceRecordingStatus
            // finds entries by comparing this id.
            diskId
                .RequiresNotNullOrWhiteSpace(nameof(diskId));

            this.CameraId = cameraId;
            this.DiskId = diskId;
            this.OldestRecording = oldestRecording;
            this.HasStorageError = hasStorageError;
        }

        public CameraId CameraId { get; }

        public string DiskId { get; }

        public DateTime? OldestRecording { get; }

        public bool HasStorageError { get; }
    }
}
