using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using CameraCompanion.ApplicationWindow.Menu.ProductUpdates;
using Axis.Core.Contracts;
using CameraCompanion.Properties;
using Axis.UI.UIDispatcher;
using Common.ExceptionHandling;
using System.Diagnostics.CodeAnalysis;

namespace CameraCompanion.ApplicationStartup.Private
{
    /// <summary>
    /// Deals with internal logic of the tray icon,
    /// i.e what it should look like and what happens when you click it.
    /// </summary>
    [SingleInstance]
    internal class TrayIconService : ITrayIconService
    {
        /// <summary>
        /// Balloon timeout in milliseconds, so 20 seconds.
        /// </summary>
        private const int TimeToShowBalloon = 20000;
        /// <summary>
        /// Longer text is cut to this many characters before it is set on the NotifyIcon.
        /// </summary>
        private const int MaxLengthTrayIconText = 63;

        private readonly IDispatcherService dispatcherService;
        private readonly IProductUpdatesService productUpdatesService;
        private readonly IFailFastService failFastService;
        private bool isDisposed;
        private NotifyIcon notifyUpdateIcon;

        /// <summary>
        /// Initializes a new instance of the <see cref="TrayIconService"/> class.
        /// </summary>
        /// <param name="productUpdatesService">Checks for available product updates.</param>
        /// <param name="dispatcherService">Dispatch service.</param>
        /// <param name="failFastService">Fail fast service.</param>
        public TrayIconService(
            IProductUpdatesService productUpdatesService, 
            IDispatcherService dispatcherService, 
            IFailFastService failFastService)
        {
            Parameter.RequiresNotNull(productUpdatesService, "productUpdatesService");
            Parameter.RequiresNotNull(dispatcherService, "dispatcherService");
            Parameter.RequiresNotNull(failFastService, "failFastService");

            this.productUpdatesService = productUpdatesService;
            this.dispatcherService = dispatcherService;
            this.failFastService = failFastService;
        }

        /// <summary>
        /// Start checking for updates and then show the tray icon if there is an update available.
        /// </summary>
        public void Init()
        {
            // Only subscribes; the icon is not created until the first NewUpdateAvailable event.
            productUpdatesService.NewUpdateAvailable += UpdateAvailable;
        }

        /// <summary>
        /// Hides the tray update icon.
        /// </summary>
        public void Hide()
        {
            HideUpdateIcon();
        }

        /// <summary>
        /// Disposes this instance and all its resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes this instance and all its resources.
        /// </summary>
        /// <param name="disposing">true if disposing is true, false if finalizing.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Makes repeated Dispose calls a no-op.
            if (isDisposed)
            {
                return;
            }

            if (disposing)
            {
                DisposeManagedResources();
            }

            isDisposed = true;
        }


        /// <summary>
        /// Disposes resources that implements IDisposable.
        /// </summary>
        private void DisposeManagedResources()
        {
            if (notifyUpdateIcon != null)
            {
                // Disposing the NotifyIcon removes it from the tray.
                notifyUpdateIcon.Dispose();
            }
        }

        /// <summary>
        /// Hides the update icon.
        /// </summary>
        private void HideUpdateIcon()
        {
            if (notifyUpdateIcon != null)
            {
                notifyUpdateIcon.Visible = false;
            }
        }

        /// <summary>
        /// Handles the NewUpdateAvailable event from the <see cref="IProductUpdatesService"/>.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Arguments for the event.</param>
        private void UpdateAvailable(object sender, NewUpdateEventArgs e)
        {
            // The event may come from a background thread, and the NotifyIcon must be created and
            // shown on the UI thread.
            dispatcherService.BeginDispatchOnUIThread(() =>
                {
                    CreateShowUpdateNotifyIcon();
                    // A user-initiated check shows only the icon; the balloon appears only for
                    // checks at launch.
                    if (!e.IsUpdateInitiatedByUser)
                    {
                        ShowUpdateTrayIconBalloon();
                    }
                });
        }

        /// <summary>
        /// Create a tray icon indicating the application update and show it.
        /// </summary>
        private void CreateShowUpdateNotifyIcon()
        {
            // The icon is created once and reused, so repeated update events do not add icons or
            // attach the click handlers twice.
            if (notifyUpdateIcon == null)
            {
                // The same truncated text is used for the hover text and the balloon body.
                var updateAvailableText = TruncateTrayIconText(Resources.UpdateIcon_UpdateAvailable);
                notifyUpdateIcon = new NotifyIcon
                {
                    Icon = Resources.UpdateIcon, 
                    Text = updateAvailableText
                };
                
                // Both a click on the icon and a click on the balloon start the download.
                notifyUpdateIcon.MouseClick += UpdateClicked;
                notifyUpdateIcon.BalloonTipTitle = Resources.UpdateIcon_BalloonTitle;
                notifyUpdateIcon.BalloonTipText = updateAvailableText;
                notifyUpdateIcon.BalloonTipClicked += UpdateClicked;
            }
            notifyUpdateIcon.Visible = true;
        }

        /// <summary>
        /// Make sure the given tray icon text will fit into the 'tray icon hover' tool tip box.
        /// </summary>
        /// <param name="trayIconText">Text to be truncated if needed.</param>
        /// <returns>The text, truncated if it was too long.</returns>
        private static string TruncateTrayIconText(string trayIconText)
        {
            // A text of exactly 63 characters is returned unchanged; e.g. 70 characters keeps the
            // first 63.
            if (trayIconText.Length <= MaxLengthTrayIconText)
            {
                return trayIconText;
            }

            string textTruncated = trayIconText.Substring(0, MaxLengthTrayIconText);
            Log.Warn(
                string.Format(
                    CultureInfo.InvariantCulture,
                    "Tray icon text was longer than {0} characters. " +
                    "'{1}' was reduced to '{2}'",
                    MaxLengthTrayIconText,
                    trayIconText,
                    textTruncated));
            return textTruncated;
        }

        /// <summary>
        /// Show the update tool tip balloon.
        /// </summary>
        private void ShowUpdateTrayIconBalloon()
        {
            // Returns quietly if the icon was never created.
            if (notifyUpdateIcon == null)
            {
                return;
            }

            notifyUpdateIcon.ShowBalloonTip(TimeToShowBalloon);
        }

        /// <summary>
        /// Starts the update download when the icon or balloon is clicked.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Arguments for the event.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "The exception is handled in FailFast.")]
        private void UpdateClicked(object sender, EventArgs e)
        {
            // An exception escaping this event handler is passed to the fail-fast service with the
            // "Tray icon exception" message.
            try
            {
                UpdateApplication();
            }
            catch (Exception exception)
            {
                failFastService.FailFast("Tray icon exception", exception);
            }
        }

        /// <summary>
        /// Update the application.
        /// </summary>
        private void UpdateApplication()
        {
            // A Win32Exception from the download is logged as a warning and the application keeps
            // running; any other fault goes to FailOnFaulted.
            productUpdatesService.DownloadLatestVersionAsync()
                .Catch()
                .Exception<Win32Exception>(
                    e =>
                    Log.Warn("Failed to open update path: {0}", e)
                ).FailOnFaulted();
        }
    }

    /// <summary>
    /// Handles the tray icon of the application.
    /// </summary>
    internal interface ITrayIconService : IDisposable
    {
        /// <summary>
        /// Starts listening for available updates.
        /// </summary>
        void Init();

        /// <summary>
        /// Hides the tray update icon.
        /// </summary>
        void Hide();
    }
}
