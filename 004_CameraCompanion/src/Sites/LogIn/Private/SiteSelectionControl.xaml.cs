namespace CameraCompanion.Sites.LogIn.Private
{
    /// <summary>
    /// The view of SiteSelectionControlViewModel.
    /// </summary>
    internal partial class SiteSelectionControl
    {
        public SiteSelectionControl()
        {
            InitializeComponent();
        }
    }
}
