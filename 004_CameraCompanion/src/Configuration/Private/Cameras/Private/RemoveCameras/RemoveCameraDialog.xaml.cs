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
        /// The dialog only holds a user name box and a private password box, and has no behaviour
        /// of its own beyond loading its XAML.
        /// </summary>
        public RemoveCameraDialog()
        {
            this.InitializeComponent();
        }
    }
}
