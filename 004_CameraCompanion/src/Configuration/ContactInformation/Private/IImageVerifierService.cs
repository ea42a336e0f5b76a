/*
 * Declares a bool check on whether a file path is an image file.
 */
namespace CameraCompanion.Configuration.ContactInformation.Private
{
    internal interface IImageVerifierService
    {
        bool IsImageFile(string filePath);
    }
}
