using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CameraCompanion.Common.UI.Controls.Messages;

namespace CameraCompanion.LogIn
{
	public partial class LogInControl
	{
		public LogInControl()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Focus starts in the password box; the visibility hook refocuses it whenever it
		/// reappears.
		/// </summary>
		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			this.PasswordBox.Focus();
			this.PasswordBox.IsVisibleChanged += this.PasswordBoxVisibilityChanged;
		}

		/// <summary>
		/// Unhooked here so a control that is unloaded no longer reacts to visibility changes.
		/// </summary>
		private void OnUnloaded(object sender, RoutedEventArgs e)
		{
			this.PasswordBox.IsVisibleChanged -= this.PasswordBoxVisibilityChanged;
		}

		private void PasswordBoxVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if ((bool)e.NewValue)
			{
				this.PasswordBox.Focus();
			}
		}

		/// <summary>
		/// A password box does not bind its password: the typed password is handed to the view model here.
		/// </summary>
		private void OnPasswordChanged(object sender, RoutedEventArgs e)
		{
			((ILogInControlViewModel)this.DataContext).Password = this.PasswordBox.Password;
		}

		/// <summary>
		/// Selecting all on focus lets a retyped password replace the old one.
		/// </summary>
		private void PasswordBoxGotFocus(object sender, RoutedEventArgs e)
		{
			((PasswordBox)sender).SelectAll();
			this.UpdateCapsLockMessage(sender, e);
		}

		/// <summary>
		/// The caps lock message shows only while Caps Lock is on.
		/// </summary>
		private void UpdateCapsLockMessage(object sender, RoutedEventArgs e)
		{
			this.CapsLockTextBlock.Visibility = Keyboard.IsKeyToggled(Key.CapsLock) ? Visibility.Visible : Visibility.Collapsed;
		}

		/// <summary>
		/// With a remembered password, choosing a site signs in at once; otherwise the user is sent
		/// to type a password.
		/// </summary>
		private void ExecuteSiteSelectionEnter(object sender, ExecutedRoutedEventArgs e)
		{
			if (this.RememberMeCheckBox.IsChecked.HasValue && this.RememberMeCheckBox.IsChecked.Value)
			{
				this.LogInButton.Command.Execute(null);
			}
			else
			{
				this.PasswordBox.Focus();
			}
		}
	}
}
