/*
 * Declares parsing contact information details text into a string.
 */
namespace CameraCompanion.Configuration.ContactInformation.Private
{
    internal interface IContactInformationParser
    {
        string ParseDetails(string contactInformationDetails);
    }
}
