/*
 * Rectangle overlay view-model with settable position and size, read-only Geometry and Rect, a
 * visibility flag, and Scale taking separate width and height factors.
 */
using Axis.UI.Mvvm;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace CameraCompanion.Recordings.MotionDetection.Private.RectangleOverlay
{
    internal interface IRectangleControlViewModel : IViewModelBase, INotifyPropertyChanged
    {
        double Height { get; set; }
        double Width { get; set; }
        double Top { get; set; }
        double Left { get; set; }

        Geometry Geometry { get; }

        bool RectangleIsVisible { get; set; }

        Rect Rectangle { get; }

        void Scale(double widthScale, double heightScale);
    }
}
