/*
 * Declares an argument-free asynchronous import of contact information.
 */
using System.Threading.Tasks;

namespace CameraCompanion.Configuration.ContactInformation
{
    public interface IContactInformationService
    {
        Task ImportContactInformationAsync();
    }
}
