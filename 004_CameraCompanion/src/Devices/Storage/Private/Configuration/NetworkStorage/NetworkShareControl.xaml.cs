/*
 * Code-behind for a WPF user control whose constructor only loads its XAML layout.
 */
using System.Windows.Controls;

namespace CameraCompanion.Devices.Storage.Private.Configuration.NetworkStorage
{
    internal partial class NetworkShareControl : UserControl
    {
        public NetworkShareControl()
        {
            InitializeComponent();
        }
    }
}
