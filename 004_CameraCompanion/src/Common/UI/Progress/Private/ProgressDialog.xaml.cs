using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace CameraCompanion.Common.UI.Progress.Private
{
    /// <summary>
    /// Interaction logic for ProgressDialog.xaml.
    /// </summary>
    internal partial class ProgressDialog : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProgressDialog"/> class.
        /// </summary>
        public ProgressDialog()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Makes sure to only invoke the cancel action once.
        /// </summary>
        /// <param name="sender">
        /// Sender of the event.
        /// </param>
        /// <param name="e">
        /// Event arguments.
        /// </param>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // A DialogResult of true means the close was requested by code, so the window closes
            // normally.
            if (this.DialogResult == true)
            {
                // We want to close the window
                return;
            }

            // Any other close, such as the close box or Alt+F4, is turned into the Cancel button's
            // command; CanExecute stops it from running more than once.
            var command = this.CancelButton.Command;

            if (command != null && command.CanExecute(this.CancelButton.CommandParameter))
            {
                command.Execute(this.CancelButton.CommandParameter);
            }

            // We dont want the ShowDialog method to return so we cancel it
            e.Cancel = true;
        }
    }
}
