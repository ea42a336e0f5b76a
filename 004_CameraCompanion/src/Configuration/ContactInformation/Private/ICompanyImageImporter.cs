/*
 * Declares asynchronous lookup of a company image, as a string, within a contact information
 * folder.
 */
using System.Threading.Tasks;

namespace CameraCompanion.Configuration.ContactInformation.Private
{
    internal interface ICompanyImageImporter
    {
        Task<string> GetCompanyImageAsync(string contactInformationFolder);
    }
}
