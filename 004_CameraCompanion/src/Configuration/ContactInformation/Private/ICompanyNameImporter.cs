/*
 * Declares asynchronous reading of a company name from a folder.
 */
using System.Threading.Tasks;

namespace CameraCompanion.Configuration.ContactInformation.Private
{
    internal interface ICompanyNameImporter
    {
        Task<string> GetCompanyNameAsync(string folder);
    }
}
