/*
 * Declares a bool check on a contact content string.
 */
namespace CameraCompanion.Configuration.ContactInformation.Private
{
    internal interface IContactContentValidator
    {
        bool IsValidContent(string content);
    }
}
