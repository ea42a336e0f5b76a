/*
 * Declares the sign-in view: a settable address, header text, progress and browser visibility, and
 * commands for when navigation starts, when it fails and when loading completes.
 */
using Axis.UI.Mvvm;
using System;
using System.Windows;
using System.Windows.Input;

namespace CameraCompanion.SignIn.SolmeBex.Private {
    internal interface ISignInViewModel : IViewModelBase {
        Uri Address { get; set; }
        string HeaderText { get; }
        Visibility ProgressVisibility { get; }
        Visibility BrowserVisibility { get; }
        ICommand NavigatingCommand { get; }
        ICommand ErrorNavigatingCommand { get; }
        ICommand LoadCompletedCommand { get; }
    }
}
