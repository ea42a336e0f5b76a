/*
 * Exposes the LoginNoContactInternet help id and a RetryCommand that wraps the caller's retry
 * action in a RelayCommand, so the view can bind both.
 */
using System;
using System.Windows.Input;
using Axis.UI.Mvvm;
using CameraCompanion.ApplicationWindow;
using Common.Help;

namespace CameraCompanion.Sites.LogIn.NorraRia.Private
{
    internal class ConnectNoContactViewModel : ViewModelBase, IConnectNoContactViewModel
    {
        public ConnectNoContactViewModel(Action retryAction)
        {
            this.RetryCommand = new RelayCommand(retryAction);
        }

        public HelpId HelpId => HelpId.LoginNoContactInternet;

        public ICommand RetryCommand { get; }
    }
}
