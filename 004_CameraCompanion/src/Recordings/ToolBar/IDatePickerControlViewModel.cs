/*
 * Declares a single-instance date picker view model. It holds the current date and its display
 * string, async next-day, previous-day and refresh commands, and a DateChanged event; TomorrowDate
 * and IsNextDaySelectable are read-only.
 */
using System;
using System.Threading.Tasks;
using Axis.Core.DependencyInjection;
using Axis.UI.Mvvm;

namespace CameraCompanion.Recordings.ToolBar;

[SingleInstance]
internal interface IDatePickerControlViewModel : IViewModelBase
{
    event EventHandler DateChanged;

    DateTime CurrentDate { get; set; }

    string DateString { get; }

    RelayCommandAsync NextDayCommandAsync { get; }

    RelayCommandAsync PreviousDayCommandAsync { get; }

    RelayCommandAsync RefreshCommandAsync { get; }

    DateTime TomorrowDate { get; }

    bool IsNextDaySelectable { get; }

    Task RefreshAsync();
}
