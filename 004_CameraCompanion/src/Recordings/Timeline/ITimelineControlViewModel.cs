/*
 * Describes the timeline control: commands to zoom, move between items, jump to a time and step
 * left or right, plus zoom level, aggregation, searching and expander state.
 */
using System.Windows.Input;

namespace CameraCompanion.Recordings.Timeline;

internal interface ITimelineControlViewModel
{
    ICommand ZoomCommand { get; }

    ICommand NextItemCommand { get; }

    ICommand PreviousItemCommand { get; }

    ICommand GoToTimeCommand { get; }

    ICommand StepRightCommand { get; }

    ICommand StepLeftCommand { get; }

    bool IsAnyCameraSearching { get; }

    bool IsTimelineAggregated { get; set; }

    double ZoomLevel { get; set; }

    bool CanExpand { get; }

    string ExpanderToolTip { get; }
}
