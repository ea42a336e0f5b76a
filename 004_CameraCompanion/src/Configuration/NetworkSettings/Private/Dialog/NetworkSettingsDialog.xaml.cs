/*
 * Code-behind for the network settings window; construction only loads its markup-defined
 * components.
 */
using System.Windows;

namespace CameraCompanion.Configuration.NetworkSettings.Private.Dialog
{
    internal partial class NetworkSettingsDialog
    {
        public NetworkSettingsDialog()
        {
            InitializeComponent();
        }
    }
}
