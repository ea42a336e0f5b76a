using System;
using System.Windows.Input;

namespace CameraCompanion.ApplicationWindow.Menu
{
    /// <summary>
    /// The members of <see cref="Private.MenuButtonControlViewModel"/> that the main window uses.
    /// </summary>
    internal interface IMenuButtonControlViewModel
    {
        ICommand ShowHelpCommand { get; }

        Action ShowSignInPageAction { get; set; }

        Func<bool> IsInSignIn { get; set; }

        IMainWindowContent CurrentContent { get; set; }
    }
}
