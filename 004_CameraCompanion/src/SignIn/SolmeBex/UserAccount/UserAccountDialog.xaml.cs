namespace CameraCompanion.SignIn.SolmeBex.UserAccount
{
    /// <summary>
    /// The signed-in account with its sign-out button; its view model is passed in by the view service.
    /// </summary>
    internal partial class UserAccountDialog
    {
        public UserAccountDialog()
        {
            InitializeComponent();
        }
    }
}
