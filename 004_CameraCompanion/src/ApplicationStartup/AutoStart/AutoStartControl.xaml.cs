/*
 * Code-behind for the auto-start user control; its constructor only loads the XAML.
 */
using System.Windows.Controls;

namespace CameraCompanion.ApplicationStartup.AutoStart
{
    public partial class AutoStartControl : UserControl
    {
        public AutoStartControl()
        {
            InitializeComponent();
        }
    }
}
