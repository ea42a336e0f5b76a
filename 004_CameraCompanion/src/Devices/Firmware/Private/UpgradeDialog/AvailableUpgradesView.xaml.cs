namespace CameraCompanion.Devices.Firmware.Private.UpgradeDialog
{
  using System.Windows;
  using System.Windows.Controls;
  using Axis.UI.Mvvm;

  internal partial class AvailableUpgradesView : UserControl
  {
    public AvailableUpgradesView()
    {
      this.InitializeComponent();
    }

    /// <summary>
    /// A device's row reads its state (ready, busy, inaccessible) once shown.
    /// </summary>
    private void OnDeviceLoaded(object sender, RoutedEventArgs e)
    {
      ViewLocator.NotifyLoaded(((FrameworkElement)sender).DataContext);
    }

    private void OnDeviceUnloaded(object sender, RoutedEventArgs e)
    {
      ViewLocator.NotifyUnloaded(((FrameworkElement)sender).DataContext);
    }
  }
}
