using System.Windows.Controls;

namespace CameraCompanion.Configuration.Private.Sites
{
    /// <summary>
    /// View of the site configuration page; the view model comes through the configuration
    /// workspace's page selection.
    /// </summary>
    internal partial class SiteControl : UserControl
    {
        public SiteControl()
        {
            InitializeComponent();
        }
    }
}
