/*
 * Code-behind for the sign-in dialog view; it only loads its XAML-defined content.
 */
namespace CameraCompanion.SignIn.SolmeBex.Private
{
internal partial class SignInDialog
{

    public SignInDialog()
    {
        InitializeComponent();
    }
}
}
