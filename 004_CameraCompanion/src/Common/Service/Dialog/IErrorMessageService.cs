/*
 * Declares showing an error message under a caption.
 */
namespace CameraCompanion.Common.Service.Dialog
{
    public interface IErrorMessageService
    {
        void ShowErrorMessage(string caption, string message);
    }
}
