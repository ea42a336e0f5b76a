using System;

namespace CameraCompanion.Media.Snapshot
{
    /// <summary>
    /// Service for creating new unique filenames for snapshots.
    /// </summary>
    public interface ISnapshotFileNamer
    {
        /// <summary>
        /// Yields a unique filename that can be used to save a snapshot.
        /// </summary>
        /// <param name="cameraName">The name of the camera for which to save a snapshot.</param>
        /// <param name="snapshotTime">The time of the snapshot.</param>
        /// <returns>A new file path with a unique filename for a new snapshot.</returns>
        string CreateSnapshotFilePath(string cameraName, DateTime? snapshotTime = null);
    }
}
