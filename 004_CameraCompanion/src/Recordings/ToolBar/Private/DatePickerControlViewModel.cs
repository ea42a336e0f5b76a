/*
 * Holds the day chosen for browsing recordings and starts a recording search whenever that day
 * changes or a refresh is asked for. The day is kept in local time with no time of day, and each
 * search covers its local midnight-to-midnight span converted to UTC. Before every search the
 * CancellationTokenSource is cancelled and replaced, so an earlier search still running sees its
 * token cancelled. Searches run on a thread-pool task, and DateChanged is raised on that task too.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;
using Axis.UI.Mvvm;
using CameraCompanion.Recordings.Timeline;
using Common.KeyboardManagement;

namespace CameraCompanion.Recordings.ToolBar.Private
{
	internal class DatePickerControlViewModel : ViewModelBase, IDatePickerControlViewModel
	{
		#region Static members

		/// <summary>
		/// F5 is registered while loaded and unregistered on unload; its listener starts a refresh
		/// and returns false.
		/// </summary>
		private static readonly KeyGesture RefreshGesture = new KeyGesture(Key.F5, ModifierKeys.None);

		#endregion

		private readonly IRecordingSearchService recordingSearchService;
		private readonly IGlobalKeyboardService keyboardService;
		private DateTime currentDate;
		private System.Threading.CancellationTokenSource cts = new System.Threading.CancellationTokenSource();

		public DatePickerControlViewModel(
			IRecordingSearchService recordingSearchService,
			ITimeSource timeSource,
			IGlobalKeyboardService keyboardService)
		{
			this.recordingSearchService = recordingSearchService;
			this.keyboardService = keyboardService;
			// Only the date part is stored, so currentDate holds local midnight, and so does every
			// value derived from it by AddDays.
			currentDate = timeSource.GetLocalTime().Date;

			// Next day can execute only while IsNextDaySelectable holds, while previous day has no
			// lower limit.
			NextDayCommandAsync = new RelayCommandAsync(NextDayAsync, () => IsNextDaySelectable);
			PreviousDayCommandAsync = new RelayCommandAsync(PreviousDayAsync);
			RefreshCommandAsync = new RelayCommandAsync(RefreshAsync);
		}

		public event EventHandler DateChanged;

		public DateTime TomorrowDate
		{
			get { return Get<DateTime>(); }
			private set { Set(value); }
		}

		public DateTime CurrentDate
		{
			get { return currentDate; }
			// Strips the time of day and starts the change without awaiting it.
			set { SetDateAsync(value.Date).FailOnFaulted(); }
		}

		public bool IsNextDaySelectable
		{
			// Both are local dates: stepping forward is allowed only up to today.
			get { return CurrentDate < DateTime.Today; }
		}

		public string DateString
		{
			get { return CurrentDate.ToString("ddd dd MMM yyyy", CultureInfo.CurrentCulture); }
		}

		public RelayCommandAsync NextDayCommandAsync { get; private set; }
		public RelayCommandAsync PreviousDayCommandAsync { get; private set; }
		public RelayCommandAsync RefreshCommandAsync { get; private set; } 

		public override void OnLoaded()
		{
			keyboardService.RegisterKeyListener(RefreshGesture, () =>
			{
				RefreshAsync().FailOnFaulted();
				return false;
			}, null);
		}

		public override void OnUnloaded()
		{
			base.OnUnloaded();

			keyboardService.UnregisterKeyListener(RefreshGesture, null);
		}

		public async Task RefreshAsync()
		{
			// TomorrowDate is local midnight of the following day, expressed in UTC.
			TomorrowDate = DateTime.Today.AddDays(1).ToUniversalTime();
			CancelOngoingSearches();

			await Task.Run(() => recordingSearchService.Search(GetInterval(CurrentDate), cts.Token));
		}

		/// <summary>
		/// Example: in a zone at UTC+1, a local day becomes 23:00 UTC on the evening before to
		/// 23:00 UTC on the day itself.
		/// </summary>
		private static DateTimeInterval GetInterval(DateTime day)
		{
			DateTime start = day.Date.ToUniversalTime();
			DateTime end = day.Date.AddDays(1).ToUniversalTime();

			return new DateTimeInterval(start, end);
		}

		private void CancelOngoingSearches()
		{
			cts.Cancel();
			cts = new System.Threading.CancellationTokenSource();
		}

		private async Task NextDayAsync()
		{
			await SetDateAsync(CurrentDate.AddDays(1));
		}

		private async Task PreviousDayAsync()
		{
			await SetDateAsync(CurrentDate.AddDays(-1));
		}

		private async Task SetDateAsync(DateTime newDate)
		{
			// Setting the same day again does nothing, so no duplicate search starts.
			if (currentDate != newDate)
			{
				currentDate = newDate;
				// Raising all properties refreshes DateString and IsNextDaySelectable for the new
				// day.
				NotifyAllPropertiesChanged();
				CancelOngoingSearches();
				await Task.Run(() =>
				{
					// DateChanged is raised inside the task, so handlers run off the calling
					// thread.
					OnDateChanged();
					recordingSearchService.Search(GetInterval(currentDate), cts.Token);
				});
			}
		}

		private void OnDateChanged()
		{
			if (DateChanged != null)
			{
				DateChanged(this, EventArgs.Empty);
			}
		}
	}
}
