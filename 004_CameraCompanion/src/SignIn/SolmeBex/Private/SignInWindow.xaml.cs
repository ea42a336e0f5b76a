/*
 * Keeps the sign-in dialog centred on its owner window, following the owner as it moves or
 * resizes. When the owner is maximised, the dialog is centred on the screen of the application's
 * main window instead. Handlers on the owner are attached once when the dialog loads and detached
 * when it unloads, so the owner stops calling a closed dialog.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;

namespace CameraCompanion.SignIn.SolmeBex.Private
{
	/// <summary>
	/// Interaction logic for SignInWindow.xaml
	/// </summary>
	internal partial class SignInWindow
	{
		public SignInWindow()
		{
			InitializeComponent();
			Loaded += OnLoaded;
		}

		private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
		{
			// Unsubscribing straight away means the owner handlers are added only once even if
			// Loaded fires again. Owner must be set before the window loads, or the following
			// lines throw.
			Loaded -= OnLoaded;
			Unloaded += OnUnloaded;

			Owner.LocationChanged += OnOwnerLocationChanged;
			Owner.SizeChanged += OnOwnerSizeChanged;
		}

		private void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
		{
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
			// Left and Top of a maximised WPF window give its restored position, so centring on
			// the owner would place the dialog wrongly.
			if (Owner.WindowState == WindowState.Maximized)
			{
				CenterWindowOnScreen();
			}
			else
			{
				CenterWindowInParent();
			}
		}

		private void CenterWindowInParent()
		{
			// For example, an owner at Left 100 and width 800 with a dialog 400 wide gives Left =
			// 100 + (800 − 400)/2 = 300. A dialog wider than its owner gets a negative offset and
			// overhangs both sides.
			Left = Owner.Left + (Owner.ActualWidth - ActualWidth)/2;
			Top = Owner.Top + (Owner.ActualHeight - ActualHeight)/2;
		}

		private void CenterWindowOnScreen()
		{
			Screen screen = GetCurrentScreen();
			// Screen.Bounds is in device pixels while Left and Top are in WPF units, so the bounds
			// are converted to WPF units first.
			var fromDevice = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice;
			var origin = fromDevice.Transform(new Point(screen.Bounds.X, screen.Bounds.Y));
			var size = fromDevice.Transform(new Vector(screen.Bounds.Width, screen.Bounds.Height));
			Left = origin.X + (size.X - ActualWidth) / 2;
			Top = origin.Y + (size.Y - ActualHeight) / 2;
		}

		private static Screen GetCurrentScreen()
		{
			// The screen is taken from the application's main window, not from this dialog or its
			// owner.
			var mainWindowHandle = new WindowInteropHelper(System.Windows.Application.Current.MainWindow).Handle;
			return Screen.FromHandle(mainWindowHandle);
		}
	}
}
