using System.Windows.Controls;

namespace CameraCompanion.Sites.Access.Workspace
{
    /// <summary>
    /// View of the configuration access settings; the view model comes from the site page.
    /// </summary>
    internal partial class ConfigurationAccessControl : UserControl
    {
        public ConfigurationAccessControl()
        {
            InitializeComponent();
        }
    }
}
