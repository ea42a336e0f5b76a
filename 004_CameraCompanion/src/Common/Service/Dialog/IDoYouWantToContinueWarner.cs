/*
 * Declares a titled warning prompt that returns a bool answer.
 */
namespace CameraCompanion.Common.Service.Dialog
{
    public interface IDoYouWantToContinueWarner
    {
        bool Warn(string title, string message);
    }
}
