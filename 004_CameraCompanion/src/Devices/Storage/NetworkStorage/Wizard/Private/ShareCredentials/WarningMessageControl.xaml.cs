/*
 * A warning message user control with a bindable CanExpand flag that XAML can set or bind.
 */
using System.Windows;
using System.Windows.Controls;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.ShareCredentials
{
	internal partial class WarningMessageControl : UserControl
	{
		/// <summary>
		/// CanExpand defaults to false until XAML or a binding sets it.
		/// </summary>
		public static readonly DependencyProperty CanExpandProperty = DependencyProperty.Register(nameof(CanExpand), typeof(bool), typeof(WarningMessageControl), new FrameworkPropertyMetadata(false));
		public WarningMessageControl()
		{
			InitializeComponent();
		}

		public bool CanExpand
		{
			get { return (bool)GetValue(CanExpandProperty); }
			set { SetValue(CanExpandProperty, value); }
		}
	}
}
