/*
 * Code-behind for a WPF user control; its constructor only loads the control's XAML-defined
 * content through InitializeComponent.
 */
using System.Windows.Controls;

namespace CameraCompanion.Configuration.Private.RemoteAccess
{
    /// <summary>
    /// Interaction logic for RemoteAccessControl.xaml
    /// </summary>
    internal partial class RemoteAccessControl : UserControl
    {
        public RemoteAccessControl()
        {
            InitializeComponent();
        }
    }
}
