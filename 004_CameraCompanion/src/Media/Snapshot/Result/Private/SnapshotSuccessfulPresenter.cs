/*
 * Reports a successful snapshot inside the view by handing its path to the visualizer view model,
 * which shows its own taken indication; nothing else happens here.
 */
namespace CameraCompanion.Media.Snapshot.Result.Private
{
    class SnapshotSuccessfulPresenter : ISnapshotResultPresenter
    {
        private readonly ISnapshotVisualizerViewModel viewModelBase;

        public SnapshotSuccessfulPresenter(ISnapshotVisualizerViewModel viewModelBase)
        {
            this.viewModelBase = viewModelBase;
        }


        public void ShowResult(string snapshotPath)
        {
            viewModelBase.ShowSnapshotTakenIndication(snapshotPath);
        }
    }
}
