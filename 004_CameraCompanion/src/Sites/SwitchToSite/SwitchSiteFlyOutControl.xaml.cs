namespace CameraCompanion.Sites.SwitchToSite
{
    using System.Windows;
    using System.Windows.Controls;

    internal partial class SwitchSiteFlyOutControl
    {
        public SwitchSiteFlyOutControl()
        {
            this.InitializeComponent();
        }

        private void SiteList_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Keep the selection visible; the layout update applies the scroll immediately.
            this.SiteList.ScrollIntoView(this.SiteList.SelectedItem);
            this.SiteList.UpdateLayout();
        }
    }
}
