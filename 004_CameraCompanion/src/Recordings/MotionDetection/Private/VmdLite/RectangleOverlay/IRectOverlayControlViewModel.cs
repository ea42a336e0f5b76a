/*
 * Contract for the view model of the VmdLite overlay that draws include and exclude rectangles on
 * a surface with a Width and Height. Unlike the Vmd1 overlay, it is refreshed from two WPF Rect
 * values instead of a configuration object.
 */
using Axis.UI.Mvvm;
using CameraCompanion.Recordings.MotionDetection.Private.RectangleOverlay;
using System.ComponentModel;
using System.Windows;

namespace CameraCompanion.Recordings.MotionDetection.Private.VmdLite.RectangleOverlay
{
    internal interface IRectOverlayControlViewModel : IViewModelBase, INotifyPropertyChanged
    {
        IRectangleControlViewModel IncludeAreaViewModel { get; }
        IRectangleControlViewModel ExcludeAreaViewModel { get; }
        double Height { get; }
        double Width { get; }

        void UpdateMotionDetectionWindows(Rect includeArea, Rect excludeArea);
    }
}
