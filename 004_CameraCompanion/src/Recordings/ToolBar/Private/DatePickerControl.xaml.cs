/*
 * Code-behind for a date picker that, while loaded, toggles its calendar drop-down on Ctrl+D
 * through the global keyboard service. When the calendar closes, it pushes the selected date to
 * the binding source and moves focus to the picker's button.
 */
using System.Windows;
using System.Windows.Input;
using Common.DependencyInjection;
using Common.KeyboardManagement;

namespace CameraCompanion.Recordings.ToolBar.Private
{
	internal partial class DatePickerControl
	{
		private const string DatePickerButtonName = "PART_Button";

		/// <summary>
		/// The same gesture instance is used to register and unregister, so the two calls match.
		/// </summary>
		private readonly KeyGesture toggleCalendarKeyGesture = new KeyGesture(Key.D, ModifierKeys.Control);

		public DatePickerControl()
		{
			InitializeComponent();
		}

		private void DatePicker_HandleCalendarClosed(object sender, RoutedEventArgs e)
		{
			var datePicker = (System.Windows.Controls.DatePicker) sender;
			// Writing the binding explicitly sends the chosen date to the source as soon as the
			// calendar closes, whatever the binding's own update trigger.
			UpdateSelectedDateBindingSource(datePicker);

			// PART_Button is the DatePicker template part for its drop-down button; focusing it
			// returns keyboard focus to the picker after the popup closes.
			var button = datePicker.TryFindChild<System.Windows.Controls.Button>(DatePickerButtonName);
			if (button != null)
			{
				button.Focus();
			}
		}

		private static void UpdateSelectedDateBindingSource(FrameworkElement datePicker)
		{
			var bindingExpression = datePicker.GetBindingExpression(System.Windows.Controls.DatePicker.SelectedDateProperty);
			if (bindingExpression != null)
			{
				bindingExpression.UpdateSource();
			}
		}

		private void DatePicker_HandleLoaded(object sender, RoutedEventArgs e)
		{
			// The service is resolved on each event, and DatePicker_HandleUnloaded must pass the
			// same gesture and a null last argument.
			ServiceResolver.Resolve<IGlobalKeyboardService>().RegisterKeyListener(toggleCalendarKeyGesture,
			                                                                      () =>
			                                                                      {
				                                                                      this.DatePicker.IsDropDownOpen = !this.DatePicker.IsDropDownOpen;
				                                                                      return true;
			                                                                      }, null);
		}

		private void DatePicker_HandleUnloaded(object sender, RoutedEventArgs e)
		{
			ServiceResolver.Resolve<IGlobalKeyboardService>().UnregisterKeyListener(toggleCalendarKeyGesture, null);
		}
	}
}
