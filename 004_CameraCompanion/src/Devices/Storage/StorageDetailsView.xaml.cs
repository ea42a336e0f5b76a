/*
 * Code-behind that only loads the XAML layout for storage details.
 */
using System.Windows.Controls;

namespace CameraCompanion.Devices.Storage;

internal partial class StorageDetailsView : UserControl
{
    public StorageDetailsView()
    {
        InitializeComponent();
    }
}
