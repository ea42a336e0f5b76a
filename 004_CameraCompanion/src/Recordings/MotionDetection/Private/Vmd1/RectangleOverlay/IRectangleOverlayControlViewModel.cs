/*
 * Contract for the view model of an overlay that shows include and exclude rectangles on a surface
 * with a Width and Height. The rectangles are refreshed from a Vmd1Configuration.
 */
using Axis.UI.Mvvm;
using CameraCompanion.Recordings.MotionDetection.Private.RectangleOverlay;
using System.ComponentModel;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd1.RectangleOverlay
{
    internal interface IRectangleOverlayControlViewModel : IViewModelBase, INotifyPropertyChanged
    {
        IRectangleControlViewModel IncludeAreaViewModel { get; }
        IRectangleControlViewModel ExcludeAreaViewModel { get; }
        double Height { get; }
        double Width { get; }
        void UpdateMotionDetectionWindows(Vmd1Configuration settings);
    }
}
