using Common.Help;

namespace CameraCompanion.ApplicationWindow
{
    /// <summary>
    /// A page the main window shows as its current content; its help id is the window's help.
    /// </summary>
    internal interface IMainWindowContent : IHelpSource
    {
    }
}
