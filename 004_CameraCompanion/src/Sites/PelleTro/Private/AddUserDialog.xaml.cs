using System.Windows;

namespace CameraCompanion.Sites.PelleTro.Private
{
    /// <summary>
    ///     Interaction logic for AddUserDialog.xaml
    /// </summary>
    internal partial class AddUserDialog : Window
    {
        /// <summary>
        /// All behaviour is defined in the markup and the view model.
        /// </summary>
        public AddUserDialog()
        {
            InitializeComponent();
        }
    }
}
