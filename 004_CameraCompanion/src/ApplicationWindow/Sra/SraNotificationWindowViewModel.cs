/*
 * Dialog view model for the notification. It hides the help and close buttons and has one command
 * that opens a support web page through the shell.
 */
using System.Threading.Tasks;
using System;
using System.Windows;
using System.Windows.Input;
using Axis.UI.Mvvm;
using Common.OS;
using Axis.Core.Logging;

namespace CameraCompanion.ApplicationWindow.Sra
{
    internal class SraNotificationWindowViewModel : ExtendedDialogViewModelBase, ISraNotificationWindowViewModel
    {
        private readonly IShell shell;

        public SraNotificationWindowViewModel(IShell shell)
        {
            this.shell = shell;
        }

        #region Overrides

        public override Visibility HelpVisibility => Visibility.Collapsed;

        public override Visibility CloseVisibility => Visibility.Collapsed;

        #endregion

        /// <summary>
        /// Creates a new command instance every time the property is read.
        /// </summary>
        public ICommand OpenWebpageCommand => new RelayCommandAsync(DisplayLinkAsync);

        protected override void ShowHelp()
        {
            // Help is hidden for this dialog, and any call here throws.
            throw new NotSupportedException();
        }

        private Task DisplayLinkAsync()
        {
            Log.Info("ControlEvent - Display link");
            // Opens the page with empty arguments in a normal window. The returned task is the one
            // from the shell's start call.
            return shell.StartAsync("https://www.vendor.example/products/companion-classic/support", "", System.Diagnostics.ProcessWindowStyle.Normal);
        }
    }
}
