/*
 * Code-behind whose constructor only builds the dialog's XAML-defined interface through
 * InitializeComponent.
 */
using System.Windows;

namespace CameraCompanion.Configuration.ContactInformation
{
    public partial class AddEditContactInformationDialog
    {  
        public AddEditContactInformationDialog()
        {
            InitializeComponent();
        }
    }
}
