namespace CameraCompanion.Configuration.ContactInformation
{
    /// <summary>
    /// Interaction logic for ContactInformationDialog.xaml; the view model is supplied by the view service when the dialog is shown.
    /// </summary>
    internal partial class ContactInformationDialog
    {
        public ContactInformationDialog()
        {
            InitializeComponent();
        }
    }
}
