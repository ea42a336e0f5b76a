/*
 * Code-behind for a list of site cameras that exposes commands to move the selection forward and
 * backward with wrap-around. It swallows mouse-down and mouse-wheel events, and on left click
 * selects the row unless the pointer is over the row's checkbox. It also scrolls to the top on
 * load and clears the selection on unload.
 */
namespace CameraCompanion.Cameras.AddCameras.OtherSites
{
    using Axis.UI.Mvvm;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    internal partial class SiteCamerasControl
    {
        public SiteCamerasControl()
        {
            this.InitializeComponent();

            this.SelectNextItemCommand = new RelayCommand(this.SelectNextItem);
            this.SelectPreviousItemCommand = new RelayCommand(this.SelectPreviousItem);
        }

        public ICommand SelectNextItemCommand { get; }

        public ICommand SelectPreviousItemCommand { get; }

        private int ItemCount => List.Items.Count;

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // With no selection, the first item is scrolled into view instead. An empty list is
            // skipped, since there is nothing to scroll to.
            if (List.Items.Count == 0)
            {
                return;
            }

            List.ScrollIntoView(List.SelectedItem ?? List.Items.GetItemAt(0)); 
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var scrollViewer = List.TryFindChild<ScrollViewer>();
            scrollViewer?.ScrollToTop();
        }

        private void ListViewItem_HandlePreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var item = (ListViewItem)sender;
            var checkbox = item.TryFindChild<CheckBox>();
            if (!checkbox.IsMouseOver)
            {
                item.IsSelected = true;
            }
        }

        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            e.Handled = true;
        }

        private void SelectNextItem()
        {
            // A hidden or empty control ignores the command.
            if (!this.IsVisible || this.ItemCount == 0)
            {
                return;
            }

            var index = List.SelectedIndex;
            // Wraps to the first item: with 3 items, index -1 or 2 gives 0 and index 1 gives 2.
            var next = index == -1 || index >= this.ItemCount - 1 ? 0 : (index + 1);

            List.SelectedItem = List.Items[next];
        }

        private void SelectPreviousItem()
        {
            if (!this.IsVisible || this.ItemCount == 0)
            {
                return;
            }

            var index = List.SelectedIndex;
            // Wraps to the last item: with 3 items, index 0 or -1 gives 2 and index 2 gives 1.
            var preview = index <= 0 ? this.ItemCount - 1 : (index - 1);

            List.SelectedItem = List.Items[preview];
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // The next load starts with SelectedIndex -1, so SelectNextItem goes to the first item
            // and SelectPreviousItem to the last.
            List.SelectedIndex = -1;
        }
    }
}
