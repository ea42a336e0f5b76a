/*
 * Keeps the sign-in window centred over its owner and blocks Alt+F4. Owner and key handlers are
 * attached on the first Loaded and detached on Unloaded, so Owner must already be set when the
 * window loads. When the owner moves, the window re-centres over it. When the owner is resized,
 * the window re-centres over it, or over the screen holding the application main window if the
 * owner is maximized.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using Forms = System.Windows.Forms;

namespace CameraCompanion.SignIn.OpenId
{
    /// <summary>
    /// Interaction logic for OpenIdSignInWindow.xaml
    /// </summary>
    public partial class OpenIdSignInWindow
    {
        public OpenIdSignInWindow()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        private void KeyDownEventHandler(object sender, KeyEventArgs e)
        {
            // Alt+F4 arrives as Key.System with SystemKey F4; marking it handled stops the
            // keyboard shortcut from closing the window.
            if (e.Key == Key.System && e.SystemKey == Key.F4)
            {
                e.Handled = true;
            }
        }


        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Unsubscribing makes this setup run only once, even if Loaded fires again.
            Loaded -= OnLoaded;
            Unloaded += OnUnloaded;
            Owner.LocationChanged += OnOwnerLocationChanged;
            Owner.SizeChanged += OnOwnerSizeChanged;
            KeyDown += KeyDownEventHandler;
        }

        private void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
        {
            Owner.LocationChanged -= OnOwnerLocationChanged;
            Owner.SizeChanged -= OnOwnerSizeChanged;
            KeyDown -= KeyDownEventHandler;
            Unloaded -= OnUnloaded;
        }

        private void OnOwnerLocationChanged(object sender, EventArgs eventArgs)
        {
            CenterWindowInParent();
        }

        private void OnOwnerSizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs)
        {
            if (Owner.WindowState == WindowState.Maximized)
            {
                CenterWindowOnScreen();
                return;
            }

            CenterWindowInParent();
        }

        private void CenterWindowInParent()
        {
            // Example: with the owner at Left 100 and width 800, and a window width of 400, Left =
            // 100 + (800 - 400) / 2 = 300.
            Left = Owner.Left + ((Owner.ActualWidth - ActualWidth) / 2);
            Top = Owner.Top + ((Owner.ActualHeight - ActualHeight) / 2);
        }

        private void CenterWindowOnScreen()
        {
            var monitor = GetCurrentScreen();
            // Screen bounds are in device pixels. TransformFromDevice converts them to WPF units
            // so they match Left, Top and ActualWidth.
            var fromDevice = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice;
            var origin = fromDevice.Transform(new Point(monitor.Bounds.X, monitor.Bounds.Y));
            var extent = fromDevice.Transform(new Point(monitor.Bounds.Width, monitor.Bounds.Height));
            Left = origin.X + ((extent.X - ActualWidth) / 2);
            Top = origin.Y + ((extent.Y - ActualHeight) / 2);
        }

        private static Forms.Screen GetCurrentScreen()
        {
            // The monitor is chosen from the application main window's handle, not from this
            // window or its owner.
            return Forms.Screen.FromHandle(new WindowInteropHelper(Application.Current.MainWindow).Handle);
        }
    }
}
