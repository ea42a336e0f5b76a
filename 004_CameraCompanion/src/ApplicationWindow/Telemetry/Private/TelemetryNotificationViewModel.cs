/*
 * View model for the telemetry notification dialog. It hides the help and close buttons and
 * accepts OK without doing anything else.
 */
using System;
using System.Windows;
using Axis.UI.Mvvm;

namespace CameraCompanion.ApplicationWindow.Telemetry.Private
{
    internal class TelemetryNotificationViewModel : ExtendedDialogViewModelBase, ITelemetryNotificationViewModel
    {
        #region Overrides

        public override Visibility HelpVisibility => Visibility.Collapsed;

        public override Visibility CloseVisibility => Visibility.Collapsed;

        /// <summary>
        /// Returns true on every OK and has no side effects.
        /// </summary>
        protected override bool OnOk()
        {
            return true;
        }

        protected override void ShowHelp()
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
