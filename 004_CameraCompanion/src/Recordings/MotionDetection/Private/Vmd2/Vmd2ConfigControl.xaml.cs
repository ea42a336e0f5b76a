using System.Windows.Controls;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd2
{
  /// <summary>
  /// Interaction logic for Vmd2ConfigControl.xaml
  /// </summary>
  internal partial class Vmd2ConfigControl : UserControl
  {
    /// <summary>
    /// All behaviour lives in the XAML and its view model.
    /// </summary>
    public Vmd2ConfigControl()
    {
      this.InitializeComponent();
    }
  }
}
