/*
 * Code-behind for the site export view; InitializeComponent loads its XAML.
 */
using System.Windows.Controls;

namespace CameraCompanion.Sites.Export
{
    internal partial class SiteExportControl : UserControl
    {
        public SiteExportControl()
        {
            InitializeComponent();
        }
    }
}
