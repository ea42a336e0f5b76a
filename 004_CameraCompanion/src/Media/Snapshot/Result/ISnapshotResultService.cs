using CameraCompanion.Media.StreamingSessions;

namespace CameraCompanion.Media.Snapshot.Result
{
    /// <summary>
    /// Service provides presenter depending on the <see cref="ConnectionPoint"/> and the status 
    /// of the snapshot that caused to call the method to provide presenter.
    /// </summary>
    public interface ISnapshotResultService
    {
        /// <summary>
        /// Picks a presenter according to whether the snapshot succeeded.
        /// </summary>
        ISnapshotResultPresenter GetPresenter(ISnapshotVisualizerViewModel viewModel, bool isSuccessfullyTaken);
    }
}
