/*
 * Contract for the view-model behind the timeline's export mode. It holds two markers, each as a
 * position value and as a pixel position, and the zoomed DateTime window the timeline shows. It
 * also has visibility flags for markers lying outside that window, and commands to move each
 * marker left or right, save, or close the mode. Export items join and leave through AddExportItem
 * and RemoveExportItem and report selection through SelectedExportItemChanged.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Axis.UI.Mvvm;
using CameraCompanion.Recordings.Timeline;

namespace CameraCompanion.Recordings.Export
{
    internal interface IExportViewModel : IViewModelBase, INotifyPropertyChanged
    {
        RelayCommandAsync ExportCommand { get; }
        bool IsExportModeEnabled { get; set; }
        bool CanEnterExportMode { get; }
        Visibility ExportControlVisibility { get; }
        /// <summary>
        /// ZoomStart and ZoomEnd are settable, so the visible window can be pushed in from outside;
        /// the outside-indicator visibilities are read-only results.
        /// </summary>
        DateTime ZoomStart { get; set; }
        DateTime ZoomEnd { get; set; }
        Visibility LeftOutsideIndicatorVisibility { get; }
        Visibility RightOutsideIndicatorVisibility { get; }
        Visibility BothMarkersOutsideVisibility { get; }
        string SelectedCameraName { get; }
        double FirstMarkerPosition { get; set; }
        double SecondMarkerPosition { get; set; }
        string ExportTimeText { get; }
        bool IsPositionSwitched { get; }
        DateTimeInterval DateTimeInterval { get; set; }
        TimeSpan MarkerWidth { get; set; }
        double FirstMarkerPixelPosition { get; set; }
        double SecondMarkerPixelPosition { get; set; }
        double ExportAreaWidth { get; }
        System.Windows.Input.ICommand CloseExportModeCommand { get; }
        System.Windows.Input.ICommand SaveCommand { get; }
        System.Windows.Input.ICommand FirstLeftCommand { get; }
        System.Windows.Input.ICommand FirstRightCommand { get; }
        System.Windows.Input.ICommand SecondLeftCommand { get; }
        System.Windows.Input.ICommand SecondRightCommand { get; }
        bool IsSmallExportArea { get; }
        string SaveRecordingsButtonToolTipText { get; }
        string SaveInformationMessage { get; }
        double TimelineWidthInPixels { get; set; }
        double RightMarkerPixelPosition { get; }
        double LeftMarkerPixelPosition { get; }
        string SaveRecordingsContextMenuButtonText { get; }
        string ExportInputGestureText { get; }
        /// <summary>
        /// Items are passed as IExportItem, so any type implementing it can take part.
        /// </summary>
        void AddExportItem(IExportItem itemViewModel);
        void RemoveExportItem(IExportItem itemViewModel);
        void SelectedExportItemChanged(IExportItem itemViewModel);
    }
}
