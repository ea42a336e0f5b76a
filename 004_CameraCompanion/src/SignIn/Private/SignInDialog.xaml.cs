using System.Windows;
using System.Windows.Controls.Primitives;

namespace CameraCompanion.SignIn.Private
{
    /// <summary>
    /// Interaction logic for SignInDialog.xaml
    /// </summary>
    internal partial class SignInDialog
    {
        /// <summary>
        /// The view model comes from the view service when the dialog is shown.
        /// </summary>
        public SignInDialog()
        {
            InitializeComponent();
        }
    }
}
