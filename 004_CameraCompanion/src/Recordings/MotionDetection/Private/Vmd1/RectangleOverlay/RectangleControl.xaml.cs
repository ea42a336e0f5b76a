/*
 * Lets the user drag this rectangle around its parent canvas and resize it through a ResizeAdorner
 * that is attached once the control has loaded. A mouse press on MotionDetectionWindow records the
 * pointer position relative to the parent and captures the mouse. Each later move while the mouse
 * is captured shifts Canvas.Left and Canvas.Top by the pointer's movement, clamped to the parent's
 * bounds. Releasing the button ends the capture. The adorner's visibility follows the control's
 * own visibility through an IsVisibleChanged handler that is added on load and removed on unload.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Documents;
using System.Windows.Controls;
using CameraCompanion.Recordings.MotionDetection.Private.Vmd1.RectangleOverlay.Private;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd1.RectangleOverlay
{
  /// <summary>
  /// Interaction logic for RectangleControl.xaml.
  /// </summary>
  internal partial class RectangleControl : UserControl
  {
    #region Fields
    /// <summary>
    /// The last pointer position, in the parent's coordinates, that has already been applied to the
    /// control's position.
    /// </summary>
    private Point mouseDownPoint;
    private Adorner adorner;
    #endregion

    #region Constructor
    /// <summary>
    /// Constructs an instance of <see cref="RectangleControl"/>.
    /// </summary>
    public RectangleControl()
    {
      InitializeComponent();
    }
    #endregion

    #region Event Handlers
    private void OnLoaded(object sender, System.EventArgs e)
    {
      AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(this);
      ControlTemplate adornerTemplate = (ControlTemplate)FindResource("AdornerTemplate");
      adorner = new ResizeAdorner(this, adornerTemplate);
      adornerLayer.Add(adorner);

      // The handler is subscribed only after the adorner exists, so OnIsVisibleChanged always has
      // an adorner to update.
      this.IsVisibleChanged += OnIsVisibleChanged;
    }

    private void OnUnloaded(object sender, System.EventArgs e)
    {
      this.IsVisibleChanged -= OnIsVisibleChanged;
    }

    private void OnMouseDownOnIncludeWindow(object sender, MouseButtonEventArgs e)
    {
      // The position is measured against the parent rather than this control, because this control
      // moves while it is dragged and would shift its own reference point.
      mouseDownPoint = e.GetPosition(Parent as IInputElement);
      MotionDetectionWindow.CaptureMouse();
      e.Handled = true;
    }

    private void OnMouseMove(object sender, MouseEventArgs e)
    {
      if (MotionDetectionWindow.IsMouseCaptured)
      {
        Point newMouseDownPoint = e.GetPosition(Parent as IInputElement);
        MoveWindow(newMouseDownPoint);
        // Storing the new point makes every move apply only the distance travelled since the
        // previous event, not the total distance since the press.
        mouseDownPoint = newMouseDownPoint;
      }
    }

    private void OnMouseUp(object sender, MouseEventArgs e)
    {
      UIElement rectangle = (UIElement)sender;
      rectangle.ReleaseMouseCapture();
      e.Handled = true;
    }

    private void MoveWindow(Point newMouseDownPoint)
    {
      double left = newMouseDownPoint.X - mouseDownPoint.X;
      double top = newMouseDownPoint.Y - mouseDownPoint.Y;

      double currentLeft = Canvas.GetLeft(this);
      double currentTop = Canvas.GetTop(this);

      double totalWidth = ((FrameworkElement)Parent).ActualWidth;
      double totalHeight = ((FrameworkElement)Parent).ActualHeight;

      // The offset is clamped between 0 and the parent's width minus this control's width; for
      // example, with a parent 400 wide, a control 100 wide, a current left of 280 and a move of
      // +50, the result 330 is clamped to 300.
      Canvas.SetLeft(this, RectangleMath.GetValueWithinRange(currentLeft + left, totalWidth - ActualWidth));
      Canvas.SetTop(this, RectangleMath.GetValueWithinRange(currentTop + top, totalHeight - ActualHeight));
    }

    private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      adorner.Visibility = IsVisible ? Visibility.Visible : Visibility.Collapsed;
    }
    #endregion
  }
}
