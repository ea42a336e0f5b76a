namespace CameraCompanion.SignIn.SolmeBex.UserAccount
{
    /// <summary>
    /// Interaction logic for UserAccountDialog.xaml; the view model is supplied by the view service when the dialog is shown.
    /// </summary>
    internal partial class UserAccountDialog
    {
        public UserAccountDialog()
        {
            InitializeComponent();
        }
    }
}
