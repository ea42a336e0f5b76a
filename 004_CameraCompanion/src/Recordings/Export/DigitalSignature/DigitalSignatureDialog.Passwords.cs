namespace CameraCompanion.Recordings.Export.DigitalSignature
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// A password box does not bind its password: the typed passwords are handed to the view
    /// model here.
    /// </summary>
    internal partial class DigitalSignatureDialog
    {
        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            ((IDigitalSignatureDialogViewModel)DataContext).Password = ((PasswordBox)sender).Password;
        }

        private void OnConfirmPasswordChanged(object sender, RoutedEventArgs e)
        {
            ((IDigitalSignatureDialogViewModel)DataContext).ConfirmPassword = ((PasswordBox)sender).Password;
        }
    }
}
