/*
 * WPF user control code-behind; InitializeComponent loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace CameraCompanion.Media.Status
{
    public partial class StatusControl : UserControl
    {
        public StatusControl()
        {
            InitializeComponent();
        }
    }
}
