/*
 * Code-behind for the digital signature window, which only loads its XAML layout.
 */
namespace CameraCompanion.Recordings.Export.DigitalSignature
{
    using System.Windows;

    internal partial class DigitalSignatureDialog : Window
    {
        public DigitalSignatureDialog()
        {
            this.InitializeComponent();
        }
    }
}
