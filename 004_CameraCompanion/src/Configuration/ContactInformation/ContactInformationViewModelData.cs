/*
 * Immutable carrier for company name, details text and picture path; the constructor stores the
 * values as given, with no checks, so any of them may be null, and the private setters keep them
 * fixed afterwards.
 */
namespace CameraCompanion.Configuration.ContactInformation
{
    internal class ContactInformationViewModelData
    {
        public ContactInformationViewModelData(string companyName, string contactInformationDetails, string pictureFilePath)
        {
            CompanyName = companyName;
            ContactInformationDetails = contactInformationDetails;
            PictureFilePath = pictureFilePath;
        }

        public string CompanyName { get; private set; }

        public string ContactInformationDetails { get; private set; }

        public string PictureFilePath { get; private set; }
    }
}
