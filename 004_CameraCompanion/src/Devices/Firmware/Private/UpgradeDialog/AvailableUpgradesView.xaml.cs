namespace CameraCompanion.Devices.Firmware.Private.UpgradeDialog
{
  using System.Windows.Controls;

  internal partial class AvailableUpgradesView : UserControl
  {
    /// <summary>
    /// View only; all content and behaviour come from its XAML.
    /// </summary>
    public AvailableUpgradesView()
    {
      this.InitializeComponent();
    }
  }
}
