/*
 * Declares the contact information dialog view model. Company name and picture path are settable,
 * and details come from a child view model.
 */
using Axis.UI.Mvvm;

namespace CameraCompanion.Configuration.ContactInformation
{
    internal interface IContactInformationViewModel : IDialogViewModelBase
    {
        string CompanyName { get; set; }

        string PictureFilePath { get; set; }

        IContactInformationDetailsViewModel ContactInformationDetailsViewModel { get; }
    }
}
