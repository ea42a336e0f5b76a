/*
 * Declares asynchronous reading of company details as a string from a folder.
 */
using System.Threading.Tasks;

namespace CameraCompanion.Configuration.ContactInformation.Private
{
    internal interface ICompanyDetailsImporter
    {
        Task<string> GetCompanyDetailsAsync(string folder);
    }
}
