/*
 * View model for browser-based sign-in. It binds the address, the header text and the progress and
 * browser visibilities, and offers commands for navigation starting, navigation errors and page
 * load completion.
 */
using Axis.UI.Mvvm;
using System;
using System.Windows;
using System.Windows.Input;

namespace CameraCompanion.SignIn.Private
{
    internal interface ISignInViewModel : IViewModelBase
    {
        Uri Address { get; set; }

        string HeaderText { get; }

        Visibility ProgressVisibility { get; }

        Visibility BrowserVisibility { get; }

        ICommand NavigatingCommand { get; }

        ICommand ErrorNavigatingCommand { get; }

        ICommand LoadCompletedCommand { get; }
    }
}
