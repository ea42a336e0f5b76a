/*
 * Keeps the sign-in window centred over its owner window whenever the owner moves or is resized.
 * Handlers on the owner are attached once the window has loaded and detached again on unload. When
 * the owner is maximized, the window is centred on the screen of the application's main window
 * instead, with that screen's device-pixel bounds first converted to WPF units.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using Axis.UI.Wpf.Controls.Extended;

namespace CameraCompanion.SignIn.Private
{
    internal partial class SignInWindow
    {
        public SignInWindow()
        {
            InitializeComponent();
            // Owner must be set before the window is shown, because OnLoaded reads it without a
            // null check.
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Detaching straight away means the owner handlers are attached only once, even if
            // Loaded fires again.
            Loaded -= OnLoaded;
            Unloaded += OnUnloaded;
            Owner.LocationChanged += OnOwnerLocationChanged;
            Owner.SizeChanged += OnOwnerSizeChanged;
        }

        private void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Removing these handlers stops the owner's events from keeping this window alive and
            // from moving it after it has unloaded.
            Owner.LocationChanged -= OnOwnerLocationChanged;
            Owner.SizeChanged -= OnOwnerSizeChanged;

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
            // With the owner at Left 100 and width 800, and this window 400 wide, Left becomes 100
            // + (800 - 400) / 2 = 300.
            Left = Owner.Left + ((Owner.ActualWidth - ActualWidth) / 2);
            Top = Owner.Top + ((Owner.ActualHeight - ActualHeight) / 2);
        }

        private void CenterWindowOnScreen()
        {
            var screen = GetCurrentScreen();
            // Screen.Bounds is in device pixels while Left and Top are in WPF units, so the
            // bounds are converted to WPF units first.
            var fromDevice = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice;
            var origin = fromDevice.Transform(new Point(screen.Bounds.X, screen.Bounds.Y));
            var size = fromDevice.Transform(new Vector(screen.Bounds.Width, screen.Bounds.Height));
            Left = origin.X + ((size.X - ActualWidth) / 2);
            Top = origin.Y + ((size.Y - ActualHeight) / 2);
        }

        private static Screen GetCurrentScreen()
        {
            // The screen is chosen from the main window's handle, not from this window or its
            // Owner.
            return Screen.FromHandle(new WindowInteropHelper(System.Windows.Application.Current.MainWindow).Handle);
        }
    }
}
