using System.Windows.Controls;

namespace CameraCompanion.Devices.Storage.Private.Configuration.SDCard
{
    /// <summary>
    /// View of SDCardStorageControlViewModel; cameras are dragged between cards (DragAndDropBehavior).
    /// </summary>
    internal partial class SDCardStorageControl : UserControl
    {
        public SDCardStorageControl()
        {
            InitializeComponent();
        }
    }
}
