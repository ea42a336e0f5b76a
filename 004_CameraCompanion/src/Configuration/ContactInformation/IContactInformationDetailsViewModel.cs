/*
 * Declares a link command and a ready-made WPF TextBlock for contact details.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace CameraCompanion.Configuration.ContactInformation
{
    internal interface IContactInformationDetailsViewModel
    {
        ICommand LinkCommand { get; }

        TextBlock ContactInformationDetailsTextBlock { get; }
    }
}
