/*
 * View model for the contact information preview dialog. The constructor copies the company name
 * and picture path from the passed data. It gives the raw details text to a factory that creates
 * the details view model the dialog displays. Help is hidden by collapsing its visibility, and
 * ShowHelp throws NotSupportedException.
 */
namespace CameraCompanion.Configuration.ContactInformation.Private
{
    using System;
    using Axis.UI.Mvvm;

    internal class ContactInformationViewModel : ExtendedDialogViewModelBase, IContactInformationViewModel
    {
        public ContactInformationViewModel(ContactInformationViewModelData contactInformationParameters, Func<string, IContactInformationDetailsViewModel> contactInformationDetailsViewModelProvider)
        {
            this.ContactInformationDetailsViewModel = contactInformationDetailsViewModelProvider.Invoke(contactInformationParameters.ContactInformationDetails);

            this.CompanyName = contactInformationParameters.CompanyName;
            this.PictureFilePath = contactInformationParameters.PictureFilePath;
        }

        public string CompanyName
        {
            get
            {
                return this.Get<string>();
            }

            set
            {
                this.Set(value);
            }
        }

        public string PictureFilePath
        {
            get
            {
                return this.Get<string>();
            }

            set
            {
                this.Set(value);
            }
        }

        public override System.Windows.Visibility HelpVisibility
        {
            get
            {
                return System.Windows.Visibility.Collapsed;
            }
        }

        public IContactInformationDetailsViewModel ContactInformationDetailsViewModel
        {
            get;
        }

        protected override void ShowHelp()
        {
            throw new NotSupportedException();
        }
    }
}
