/*
 * Gives a titled warning message and returns a bool result.
 */
namespace CameraCompanion.Devices.Storage.Private.Configuration
{
    internal interface IDoYouWantToContinueWarner
    {
        bool Warn(string title, string message);
    }
}
