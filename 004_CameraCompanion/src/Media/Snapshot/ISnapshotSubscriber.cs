namespace CameraCompanion.Media.Snapshot
{
    /// <summary>
    /// Provider calls this method to notify about the snapshot path that was taken or tried to be taken 
    /// </summary>
    public interface ISnapshotSubscriber
    {
        /// <summary>
        /// Also called when a snapshot fails, with the path that was tried.
        /// </summary>
        void SnapshotCompleted(string path);
    }
}
