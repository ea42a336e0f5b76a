/*
 * WPF user control defined wholly in its XAML; the constructor only loads that markup.
 */
namespace CameraCompanion.Devices.Storage
{
    using System.Windows.Controls;

    internal partial class StorageSettingsControl : UserControl
    {
        public StorageSettingsControl()
        {
            this.InitializeComponent();
        }
    }
}
