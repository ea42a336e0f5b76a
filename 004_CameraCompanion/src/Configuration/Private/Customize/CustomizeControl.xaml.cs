/*
 * Code-behind for the customize page; the constructor only loads the control's markup and holds no
 * logic of its own.
 */
using System.Windows.Controls;

namespace CameraCompanion.Configuration.Private.Customize
{
    /// <summary>
    ///     Interaction logic for CustomizeControl.xaml
    /// </summary>
    internal partial class CustomizeControl : UserControl
    {
        public CustomizeControl()
        {
            this.InitializeComponent();
        }
    }
}
