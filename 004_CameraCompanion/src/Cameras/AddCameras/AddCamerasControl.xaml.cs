using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CameraCompanion.Cameras.AddCameras
{
    /// <summary>
    /// Interaction logic for AddCamerasControl.xaml
    /// </summary>
    partial class AddCamerasControl : UserControl
    {
        public AddCamerasControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Give the filter text box focus when it recieves focus,
        /// this is necessary because otherwise the larger stackpanel
        /// contained within the searchtextblock users the focus.
        /// </summary>
        private void OnFilterTextBoxGotFocus(object sender, RoutedEventArgs e)
        {
            // The text box sits inside a stack panel within a TextBlock; explicitly setting
            // keyboard focus keeps the surrounding container from taking it.
            Keyboard.Focus(this.FilterTextBox);
        }

        /// <summary>
        /// A password box cannot be bound, so a typed password is handed to its item here.
        /// </summary>
        private void OnItemPasswordChanged(object sender, RoutedEventArgs e)
        {
            var passwordBox = (PasswordBox)sender;
            ((Items.IPasswordItemViewModel)passwordBox.DataContext).Password = passwordBox.Password;
        }
    }
}
