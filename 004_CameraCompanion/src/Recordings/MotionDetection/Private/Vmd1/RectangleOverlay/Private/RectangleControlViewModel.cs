using System.Windows;
using Axis.UI.Mvvm;
using System.Windows.Media;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd1.RectangleOverlay.Private
{
  /// <summary>
  /// Defines the view model used by <see cref="RectangleControl"/>.
  /// </summary>
  internal class RectangleControlViewModel : ViewModelBase, IRectangleControlViewModel
  {
    /// <summary>
    /// Every setter raises change for all properties because Geometry is computed from these four
    /// values and the visibility.
    /// </summary>
    public double Height
    {
      get { return Get<double>(); }
      set
      {
        Set(value);
        NotifyAllPropertiesChanged();
      }
    }

    public double Width
    {
      get { return Get<double>(); }
      set
      {
        Set(value);
        NotifyAllPropertiesChanged();
      }
    }

    public double Top
    {
      get { return Get<double>(); }
      set
      {
        Set(value);
        NotifyAllPropertiesChanged();
      }
    }

    public double Left
    {
      get { return Get<double>(); }
      set
      {
        Set(value);
        NotifyAllPropertiesChanged();
      }
    }

    public Geometry Geometry
    {
      get
      {
        // A hidden rectangle yields no geometry, so nothing is drawn or clipped for it.
        if (RectangleVisibility == Visibility.Visible)
        {
          return new RectangleGeometry(new Rect(Left, Top, Width, Height));
        }
        else
        {
          return null;
        }
      }
    }

    /// <summary>
    /// Gets or sets the visibility of the rectangle.
    /// </summary>
    public Visibility RectangleVisibility
    {
      get { return Get<Visibility>(); }
      set
      {
        Set(value);
        NotifyAllPropertiesChanged();
      }
    }

    /// <summary>
    /// Scales this instance.
    /// </summary>
    /// <param name="widthScale">Percentage to scale width by.</param>
    /// <param name="heightScale">Percentage to scale height by.</param>
    public void Scale(double widthScale, double heightScale)
    {
      // The scales are relative changes, not factors: 0.5 grows a 100 wide rectangle to 150 and
      // moves Left 40 to 60. Position and size are scaled together so the area keeps its place on
      // a resized image.
      Width += Width * widthScale;
      Height += Height * heightScale;

      Left += Left * widthScale;
      Top += Top * heightScale;
      NotifyAllPropertiesChanged();
    }
  }
}
