using System.Windows.Controls;

namespace CameraCompanion.LiveView.Private
{
    internal partial class MainVideoControl : UserControl
    {
        public MainVideoControl()
        {
            // Loads the XAML, which layers StatusControl over VideoControl in one grid cell.
            InitializeComponent();
        }
    }
}
