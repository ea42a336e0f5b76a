using Axis.UI.Mvvm;
using System.ComponentModel;

namespace CameraCompanion.Recordings.MotionDetection.Private.VmdLite
{
    /// <summary>
    /// Config control view model for VMD Lite (include and exclude rectangles).
    /// </summary>
    internal interface IVmdLiteConfigControlViewModel : IVmdConfigControlViewModel, IViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Settable, so the view can show or hide the exclude rectangle.
        /// </summary>
        bool IsExcludeAreaVisible { get; set; }
    }
}
