/*
 * Code-behind for the privacy mask list. Clicking an item selects it. Adding an item selects the
 * new last entry and, once its container loads, puts keyboard focus in its text box. Any change of
 * selection clears keyboard focus.
 */
namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.PrivacyMask
{
    using System.Collections.Specialized;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using CameraCompanion.Cameras.AddCameras;
    using Controls;

    partial class PrivacyMaskControl
    {
        /// <summary>
        /// A single instance is shared by every control, and it is used only to clear focus.
        /// </summary>
        static readonly IWpfKeyboard FocusHandler = new WpfKeyboard();

        public PrivacyMaskControl()
        {
            InitializeComponent();
        }

        void SelectCurrentItem(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            ((ListBoxItem)sender).IsSelected = true;
        }

        void ListBox_OnLoaded(object sender, RoutedEventArgs e)
        {
            ListBox.ItemContainerGenerator.ItemsChanged += ListBoxItemsChanged;
            ListBox.SelectionChanged += ListBoxSelectionChanged;
        }

        void ListBoxItemsChanged(object sender, ItemsChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // This assumes added items go to the end of the list. Changing the selection here
                // raises ListBoxSelectionChanged, which clears focus before the item's Loaded
                // handler sets it again.
                ListBox.SelectedIndex = ListBox.Items.Count - 1;
                var listBoxItem = ListBox.ItemContainerGenerator.ContainerFromIndex(ListBox.SelectedIndex) as ListBoxItem;
                // The container may not exist yet; in that case the item is selected but no focus
                // is moved.
                if (listBoxItem != null)
                {
                    listBoxItem.Loaded += AddedListBoxItemLoaded;
                }
            }
        }

        static void AddedListBoxItemLoaded(object sender, RoutedEventArgs e)
        {
            var listBoxItem = (ListBoxItem)sender;
            var textBox = listBoxItem.TryFindChild<TextBox>();

            if (textBox != null)
            {
                Keyboard.Focus(textBox);
            }

            // The handler removes itself, so focus moves only on the item's first load and not
            // each time it is loaded again.
            listBoxItem.Loaded -= AddedListBoxItemLoaded;
        }

        void ListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FocusHandler.ClearFocus();
        }
    }
}
