using System.ComponentModel;
using Axis.UI.Mvvm;

namespace CameraCompanion.Media.Snapshot.Result
{
    /// <summary>
    /// ViewModel that visualizes "taking a snapshot" status
    ///  </summary>
    public interface ISnapshotVisualizerViewModel : IViewModelBase, INotifyPropertyChanged
    {
        ///<summary>
        /// Show indication of the successfully taken snapshot
        /// </summary>
        ///<param name="path"> path of the file that was created as a result of the snapshot</param>
        void ShowSnapshotTakenIndication(string path);
    }
}
