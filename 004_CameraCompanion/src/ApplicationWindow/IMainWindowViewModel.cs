using System;

namespace CameraCompanion.ApplicationWindow
{
    /// <summary>
    /// View model of the main window: the page it shows, and its saved size and position.
    /// </summary>
    internal interface IMainWindowViewModel
    {
        IMainWindowContent CurrentContent { get; set; }

        Action ShowSignInPageAction { get; set; }

        void SaveMainWindowProperties();
    }
}
