/*
 * Code-behind for the NVR stream storage control view; its constructor only builds the control
 * tree declared in the matching XAML.
 */
namespace CameraCompanion.Devices.Storage.Private.Configuration.StreamStorage
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for NvrStreamStorageControlView.xaml
    /// </summary>
    internal partial class NvrStreamStorageControlView : UserControl
    {
        public NvrStreamStorageControlView()
        {
            InitializeComponent();
        }
    }
}
