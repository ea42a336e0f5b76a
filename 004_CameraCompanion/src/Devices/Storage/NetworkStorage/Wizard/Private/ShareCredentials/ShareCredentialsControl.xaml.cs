using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.ShareCredentials
{
	internal partial class ShareCredentialsControl : UserControl
	{
		public ShareCredentialsControl()
		{
			InitializeComponent();
		}

		private void OnUserControlLoaded(object sender, RoutedEventArgs e)
		{
			// Focuses and selects the user name so a prefilled value can be overwritten by typing
			// straight away.
			Keyboard.Focus(UserNameBox);
			UserNameBox.SelectAll();
		}

		/// <summary>
		/// A password box cannot be bound, so its text is handed to the view model here.
		/// </summary>
		private void OnPasswordChanged(object sender, RoutedEventArgs e)
		{
			if (DataContext is IShareCredentialsControlViewModel viewModel)
			{
				viewModel.Password = PasswordBox.Password;
			}
		}
	}
}
