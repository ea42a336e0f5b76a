namespace CameraCompanion.Sites.SwitchToSite
{
    using System.Windows;
    using System.Windows.Controls;

    internal partial class SwitchSiteFlyOutControl
    {
        public SwitchSiteFlyOutControl()
        {
            this.InitializeComponent();
            // The flyout's view model marks the search box focused on each open (IsSearchBoxFocused): typing
            // filters at once and the arrow, Enter and Escape keys reach the flyout.
            this.IsVisibleChanged += (s, e) => { if ((bool)e.NewValue) this.SearchTextBox.Focus(); };
        }

        private void SiteList_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Keep the selection visible; the layout update applies the scroll immediately.
            this.SiteList.ScrollIntoView(this.SiteList.SelectedItem);
            this.SiteList.UpdateLayout();
        }
    }
}
