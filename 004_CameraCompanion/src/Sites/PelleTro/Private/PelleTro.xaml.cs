using System.Windows.Controls;

namespace CameraCompanion.Sites.PelleTro.Private
{
    /// <summary>
    /// View of the site's collaborators; the view model comes from the site page.
    /// </summary>
    internal partial class PelleTro : UserControl
    {
        public PelleTro()
        {
            InitializeComponent();
        }
    }
}
