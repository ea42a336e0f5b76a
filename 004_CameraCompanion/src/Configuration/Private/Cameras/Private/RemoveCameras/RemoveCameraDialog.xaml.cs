namespace CameraCompanion.Configuration.Private.Cameras.Private.RemoveCameras
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for RemoveCameraDialog.xaml
    /// </summary>
    internal partial class RemoveCameraDialog : Window
    {
        /// <summary>
        /// The dialog has no behaviour of its own beyond loading its XAML and passing the password
        /// on.
        /// </summary>
        public RemoveCameraDialog()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// A PasswordBox does not bind, so its text is passed on here.
        /// </summary>
        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            ((IRemoveCameraDialogViewModel)this.DataContext).Password = this.PasswordBox.Password;
        }
    }
}
