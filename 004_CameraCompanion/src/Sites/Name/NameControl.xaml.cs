/*
 * Code-behind for the site-name box: a click that gives the box focus selects its whole text,
 * while clicks in a box that is already focused leave selection to the box.
 */
using System.Windows;
using System.Windows.Input;

namespace CameraCompanion.Sites.Name
{
    /// <summary>
    /// Interaction logic for NameControl.xaml
    /// </summary>
    internal partial class NameControl
    {
        private bool hadFocus;

        public NameControl()
        {
            this.InitializeComponent();
        }

        private void TextBox_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Read on press, before the click moves focus into the box.
            this.hadFocus = this.SiteNameTextBox.IsFocused;
        }

        private void TextBox_OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!this.hadFocus)
            {
                this.SiteNameTextBox.SelectAll();
            }
        }
    }
}
