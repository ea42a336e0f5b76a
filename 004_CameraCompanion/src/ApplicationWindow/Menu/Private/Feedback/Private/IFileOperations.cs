namespace CameraCompanion.ApplicationWindow.Menu.Private.Feedback.Private
{
    internal interface IFileOperations
    {
        void RemoveFile(string path);
    }
}
