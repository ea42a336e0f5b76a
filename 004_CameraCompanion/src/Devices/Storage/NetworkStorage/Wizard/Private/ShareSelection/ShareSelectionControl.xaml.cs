/*
 * Code-behind for a WPF user control whose only work is loading its XAML layout through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.ShareSelection
{
    /// <summary>
    /// Interaction logic for ShareSelectionControl.xaml
    /// </summary>
    internal partial class ShareSelectionControl : UserControl
    {
        public ShareSelectionControl()
        {
            InitializeComponent();
        }
    }
}
