using System.Windows;

namespace CameraCompanion.Devices.Storage.Private.Configuration
{
  /// <summary>
  /// Interaction logic for StorageDialog.xaml
  /// </summary>
  internal partial class StorageDialog : Window
  {
    /// <summary>
    /// All behaviour comes from the XAML and its bindings.
    /// </summary>
    public StorageDialog()
    {
      InitializeComponent();
    }
  }
}
