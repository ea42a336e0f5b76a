using System.Windows.Controls;

namespace CameraCompanion.Devices.Storage.Private
{
    /// <summary>
    /// View of StorageSetupControlViewModel; all behaviour comes from its bindings.
    /// </summary>
    internal partial class StorageSetupControl : UserControl
    {
        public StorageSetupControl()
        {
            InitializeComponent();
        }
    }
}
