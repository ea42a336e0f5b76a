/*
 * Composes the recordings workspace from injected child view models and derives view state from
 * them. Property observers on the playback control's HasAudio and on the toolbar's IsPlaying and
 * SpeedRatio call NotifyAllPropertiesChanged, so the audio and play-state visibility properties
 * are re-read. The camera selection panel height is loaded from a setting at construction and
 * saved back through a command. A second command opens the frame-by-frame dialog, and logging out
 * resets the timeline's zoom and aggregation.
 */
namespace CameraCompanion.Recordings.Private
{
    using System;
    using System.Linq.Expressions;
    using System.Windows;
    using System.Windows.Input;
    using CameraCompanion.Cameras;
    using CameraCompanion.LogIn;
    using CameraCompanion.Recordings.Export;
    using CameraCompanion.Recordings.Investigation;
    using CameraCompanion.Recordings.Thumbnails;
    using CameraCompanion.Recordings.Timeline;
    using CameraCompanion.Recordings.ToolBar;
    using global::Common.Help;
    using global::Common.Telemetry;
    using Axis.Core.DependencyInjection;

    using Axis.UI.Mvvm;

    [SingleInstance]
    internal class RecordingsControlViewModel : ViewModelBase, CameraCompanion.Recordings.IRecordingsControlViewModel
    {
        private readonly PropertyObserver<IMainPlaybackControlViewModel> propertyObserver;
        private readonly ICameraSelectionControlHeightRecordingsSetting selectionControlHeightSetting;
        private readonly IViewService viewService;
        private readonly IFrameByFrameDialogViewModel frameByFrameDialogViewModel;
        private readonly PropertyObserver<IPlaybackToolBarViewModel> playbackStatePropertiesObserver;

        public RecordingsControlViewModel(
            IDatePickerControlViewModel datePickerControlViewModel,
            IMainPlaybackControlViewModel playbackControlViewModel,
            ICameraSelectionControlViewModel cameraSelectionControlViewModel,
            ITimelineControlViewModel timelineControlViewModel,
            IPlaybackToolBarViewModel playbackToolBarViewModel,
            IPlaybackPositionViewModel playbackPositionViewModel,
            IExportViewModel exportViewModel,
            ICameraSelectionControlHeightRecordingsSetting selectionControlHeightSetting,
            IViewService viewService,
            IFrameByFrameDialogViewModel frameByFrameDialogViewModel,
            Func<Action<int>, IPlaybackVolumeIndicatorViewModel> volumeIndicatorControlViewModelProvider,
            ILogOutService logOutService)
        {
            this.DatePickerControlViewModel = datePickerControlViewModel;
            this.PlaybackControlViewModel = playbackControlViewModel;
            this.CameraSelectionControlViewModel = cameraSelectionControlViewModel;
            this.TimelineControlViewModel = timelineControlViewModel;
            this.PlaybackToolBarViewModel = playbackToolBarViewModel;
            this.PlaybackPositionViewModel = playbackPositionViewModel;
            this.ExportViewModel = exportViewModel;
            this.selectionControlHeightSetting = selectionControlHeightSetting;
            this.viewService = viewService;
            this.frameByFrameDialogViewModel = frameByFrameDialogViewModel;

            // The provider is given UpdateVolume as its Action<int>, which forwards a volume to
            // the current playback video control.
            this.VolumeIndicatorControlViewModel = volumeIndicatorControlViewModelProvider.Invoke(this.UpdateVolume);

            // The command can run only while the playback control can take a snapshot.
            this.ShowFrameStepCommand = new RelayCommand(this.OpenFrameByFrameDialog, this.CanOpenFrameByFrameDialog);
            this.SaveSelectionControlHeightCommand = new RelayCommand(this.SaveCameraSelectionControlHeight);

            this.propertyObserver = new PropertyObserver<IMainPlaybackControlViewModel>(this.PlaybackControlViewModel);
            // The handler ignores the observed view model and refreshes every property, which
            // covers AudioControlVisibility.
            this.propertyObserver.RegisterHandler(viewModel => viewModel.HasAudio, vm => this.NotifyAllPropertiesChanged());

            this.LoadCameraSelectionControlHeight();

            this.playbackStatePropertiesObserver = new PropertyObserver<IPlaybackToolBarViewModel>(this.PlaybackToolBarViewModel);
            // Both IsPlaying and SpeedRatio feed the four play-state visibility properties, so a
            // change in either one refreshes them all.
            this.playbackStatePropertiesObserver.RegisterHandler(viewModel => viewModel.IsPlaying, this.ChangePlaybackState);
            this.playbackStatePropertiesObserver.RegisterHandler(viewModel => viewModel.SpeedRatio, this.ChangePlaybackState);

            logOutService.LoggingOut += OnLoggingOut;
        }

        public GridLength CameraSelectionControlHeight
        {
            get => Get<GridLength>("CameraSelectionControlHeight");
            set => Set(value, "CameraSelectionControlHeight");
        }

        public ICommand SaveSelectionControlHeightCommand { get; }

        public ICommand ShowFrameStepCommand { get; }

        public IPlaybackVolumeIndicatorViewModel VolumeIndicatorControlViewModel { get; }

        public Visibility AudioControlVisibility
        {
            get
            {
                // Reading this property has a side effect: when audio is present, it reapplies the
                // indicator's current volume to the playback video control. A refresh after
                // HasAudio changes therefore brings the two back in step.
                if (this.PlaybackControlViewModel.HasAudio)
                {
                    UpdateVolume(this.VolumeIndicatorControlViewModel.Volume);
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }
        public HelpId HelpId => HelpId.RecordingsView;

        public string SelectedCameraName => this.CameraSelectionControlViewModel.SelectedCameraName;

        /// <summary>
        /// Example with DefaultSpeedRatio 1.0: while playing, a SpeedRatio of 2.0 shows
        /// fast-forward, 0.5 shows slow motion and 1.0 shows play. When paused, all three collapse
        /// and PauseVisibility is Visible.
        /// </summary>
        public Visibility FastForwardVisibility => this.PlaybackToolBarViewModel.IsPlaying &&
                                                   this.PlaybackToolBarViewModel.SpeedRatio >
                                                   this.PlaybackToolBarViewModel.DefaultSpeedRatio
            ? Visibility.Visible
            : Visibility.Collapsed;

        public Visibility SlowMotionVisibility => this.PlaybackToolBarViewModel.IsPlaying &&
                                                  this.PlaybackToolBarViewModel.SpeedRatio <
                                                  this.PlaybackToolBarViewModel.DefaultSpeedRatio
            ? Visibility.Visible
            : Visibility.Collapsed;

        public Visibility PlayVisibility => this.PlaybackToolBarViewModel.IsPlaying &&
                                            this.PlaybackToolBarViewModel.SpeedRatio ==
                                            this.PlaybackToolBarViewModel.DefaultSpeedRatio
            ? Visibility.Visible
            : Visibility.Collapsed;

        public Visibility PauseVisibility => this.PlaybackToolBarViewModel.IsPlaying
            ? Visibility.Collapsed
            : Visibility.Visible;

        public IDatePickerControlViewModel DatePickerControlViewModel { get; }

        public IMainPlaybackControlViewModel PlaybackControlViewModel { get; }

        public ICameraSelectionControlViewModel CameraSelectionControlViewModel { get; }

        public ITimelineControlViewModel TimelineControlViewModel { get; }

        public IPlaybackToolBarViewModel PlaybackToolBarViewModel { get; }

        public IPlaybackPositionViewModel PlaybackPositionViewModel { get; }

        public IExportViewModel ExportViewModel { get; }

        public string TrackName => "Recordings view";

        public override void OnLoaded()
        {
            base.OnLoaded();

            if (this.ExportViewModel.CanEnterExportMode == false)
            {
                // If in Export Mode, go back to Normal Mode
                this.ExportViewModel.IsExportModeEnabled = false;
            }
        }

        private void SaveCameraSelectionControlHeight()
        {
            // Only the numeric part of the GridLength is stored, so its unit type is not saved.
            this.selectionControlHeightSetting.Value = this.CameraSelectionControlHeight.Value;
        }

        private void LoadCameraSelectionControlHeight()
        {
            // The GridLength(double) constructor gives a pixel length, so a stored 250 becomes a
            // 250-pixel height.
            this.CameraSelectionControlHeight = new GridLength(this.selectionControlHeightSetting.Value);
        }

        void OpenFrameByFrameDialog()
        {          
            // PlayPauseCommand is executed only while playing, so a paused playback is left
            // untouched.
            if (PlaybackToolBarViewModel.IsPlaying)
            {
                // Stop playback before entering frame-by-frame dialog.
                PlaybackToolBarViewModel.PlayPauseCommand.Execute(null);
            }

            // The single injected dialog view model is reused on every opening, so its starting
            // dewarp data is refreshed from the playback control first.
            frameByFrameDialogViewModel.SetInitialDewarpData(PlaybackControlViewModel.DewarpData);
            viewService.ShowDialog<FrameByFrameDialog>(
                this,
                frameByFrameDialogViewModel);
            
        }

        bool CanOpenFrameByFrameDialog()
        {
            return PlaybackControlViewModel.CanTakeSnapshot();
        }

        void UpdateVolume(int volume)
        {
            // With no video control loaded, the volume is not applied anywhere.
            if (this.PlaybackControlViewModel.PlaybackVideoControlViewModel != null)
            {
                this.PlaybackControlViewModel.PlaybackVideoControlViewModel.Volume = volume;
            }
        }

        void ChangePlaybackState(IPlaybackToolBarViewModel viewModel)
        {
            // Every property is re-raised regardless of which toolbar value changed, so the four
            // play-state visibilities recompute.
            this.NotifyAllPropertiesChanged();
        }

        void OnLoggingOut(object sender, EventArgs eventArgs)
        {
            // On logout the timeline is reset to zoom level 1.0 with aggregation turned off.
            this.TimelineControlViewModel.ZoomLevel = 1.0;
            this.TimelineControlViewModel.IsTimelineAggregated = false;
        }
    }
}
