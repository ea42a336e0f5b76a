namespace CameraCompanion.Media.Snapshot.Result
{

    /// <summary>
    /// Service describing how to present a specified snapshot that was taken
    /// </summary>
    public interface ISnapshotResultPresenter
    {
        /// <summary>
        /// Shows the result of the snapshot at the given path.
        /// </summary>
        void ShowResult(string snapshotPath);
    }
}
