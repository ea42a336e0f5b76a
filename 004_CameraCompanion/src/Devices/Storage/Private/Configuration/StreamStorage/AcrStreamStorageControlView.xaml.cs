/*
 * Code-behind for the ACR stream storage control. It only loads the XAML-defined content.
 */
using System.Windows.Controls;

namespace CameraCompanion.Devices.Storage.Private.Configuration.StreamStorage
{
    /// <summary>
    /// Interaction logic for AcrStreamStorageControlView.xaml
    /// </summary>
    internal partial class AcrStreamStorageControlView : UserControl
    {
        public AcrStreamStorageControlView()
        {
            InitializeComponent();
        }
    }
}
