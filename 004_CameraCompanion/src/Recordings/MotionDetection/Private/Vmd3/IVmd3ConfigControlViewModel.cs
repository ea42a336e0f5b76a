/*
 * Vmd3 config view model whose only addition is a settable flag for showing the exclude area.
 */
using Axis.UI.Mvvm;
using System.ComponentModel;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd3
{
    internal interface IVmd3ConfigControlViewModel : IVmdConfigControlViewModel, IViewModelBase, INotifyPropertyChanged
    {
        bool IsExcludeAreaVisible { get; set; }
    }
}
