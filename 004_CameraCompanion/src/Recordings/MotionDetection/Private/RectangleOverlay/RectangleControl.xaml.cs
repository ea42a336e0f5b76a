/*
 * Code-behind for a draggable rectangle control placed on a parent canvas. On load it attaches a
 * resize adorner built from the AdornerTemplate resource and keeps that adorner's visibility in
 * step with the control. Pressing on the MotionDetectionWindow element records the pointer
 * position relative to the parent and captures the mouse. Each move while captured shifts the
 * control by the pointer delta, clamped to the parent's bounds, and release ends the capture. The
 * handlers cast the parent to UIElement and FrameworkElement, and the Canvas.Left/Top they set
 * only place the control when that parent is a Canvas.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private.RectangleOverlay
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using CameraCompanion.Recordings.MotionDetection.Private.RectangleOverlay.Private;
    using CameraCompanion.Recordings.MotionDetection.Private.Vmd1.RectangleOverlay.Private;

    /// <summary>
    ///     Interaction logic for RectangleControl.xaml.
    /// </summary>
    internal partial class RectangleControl : UserControl
    {
        /// <summary>
        /// Last pointer position in parent coordinates; it is replaced after every move, so each
        /// delta covers only the latest step.
        /// </summary>
        private Point mouseDownPoint;
        private Adorner adorner;

        public RectangleControl()
        {
            this.InitializeComponent();
        }

        private void OnLoaded(object sender, EventArgs e)
        {
            var layer = AdornerLayer.GetAdornerLayer(this);
            var template = (ControlTemplate)this.FindResource("AdornerTemplate");
            // The adorner is kept in a field so its visibility can follow the control, because it
            // lives in the adorner layer rather than inside this control.
            this.adorner = new ResizeAdorner(this, template);
            layer.Add(this.adorner);

            this.IsVisibleChanged += this.OnIsVisibleChanged;
        }

        private void OnUnloaded(object sender, EventArgs e)
        {
            this.IsVisibleChanged -= this.OnIsVisibleChanged;
        }

        private void OnMouseDownOnIncludeWindow(object sender, MouseButtonEventArgs e)
        {
            this.mouseDownPoint = e.GetPosition((UIElement)this.Parent);
            // Capture keeps move and up events coming to this element even when a fast drag leaves
            // it.
            this.MotionDetectionWindow.CaptureMouse();
            e.Handled = true;
        }

        private new void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (this.MotionDetectionWindow.IsMouseCaptured)
            {
                var newMouseDownPoint = e.GetPosition((UIElement)this.Parent);
                this.MoveWindow(newMouseDownPoint);
                this.mouseDownPoint = newMouseDownPoint;
            }
        }

        private void OnMouseUp(object sender, MouseEventArgs e)
        {
            ((UIElement)sender).ReleaseMouseCapture();
            e.Handled = true;
        }

        private void MoveWindow(Point newMouseDownPoint)
        {
            double dX = newMouseDownPoint.X - this.mouseDownPoint.X;
            double dY = newMouseDownPoint.Y - this.mouseDownPoint.Y;

            double currentLeft = Canvas.GetLeft(this);
            double currentTop = Canvas.GetTop(this);
            double parentWidth = ((FrameworkElement)this.Parent).ActualWidth;
            double parentHeight = ((FrameworkElement)this.Parent).ActualHeight;

            // Each coordinate is clamped to the range from 0 to the parent size minus the control
            // size. For example, parent width 400, control width 100, left 250 and dX 80 give 330,
            // which is clamped to 300 so the right edge stays inside.
            Canvas.SetLeft(this, RectangleMath.GetValueWithinRange(currentLeft + dX, parentWidth - this.ActualWidth));
            Canvas.SetTop(this, RectangleMath.GetValueWithinRange(currentTop + dY, parentHeight - this.ActualHeight));
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.adorner.Visibility = this.IsVisible ? Visibility.Visible : Visibility.Hidden;
        }
    }
}
