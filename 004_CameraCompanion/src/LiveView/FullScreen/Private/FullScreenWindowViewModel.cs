namespace CameraCompanion.LiveView.FullScreen.Private
{
    using System;
    using System.Globalization;
    using System.Linq;

    using Axis.UI.Mvvm;

    using Properties;

    using Recordings.Playback;

    using Sequence;

    using Split.Private;

    /// <summary>
    /// The full-screen window: a split of n x n cameras (1 to 5) or, from 2 x 2 up, a sequence
    /// showing those cameras one after another. The window commands reach every cell's context menu.
    /// </summary>
    internal class FullScreenWindowViewModel : WindowViewModelBase
    {
        private readonly Func<SplitControlViewModelParameters, ISplitControlViewModel> splitProvider;
        private readonly Func<SequenceControlViewModelParameters, ISequenceControlViewModel> sequenceProvider;
        private readonly IFullScreenSettingsService fullScreenSettingsService;
        private readonly IVideoStretchSetting videoStretchSetting;
        private readonly IPreferHigherQualityVideoSetting preferHigherQualityVideoSetting;
        private readonly IDefaultFullScreenSplitSizeSetting splitSizeSetting;
        private readonly LiveView.Private.SplitViewOpenedNotifier splitViewOpenedNotifier;
        private readonly IMouseCursorHandler mouseCursorHandler;
        private readonly FullScreenWindowCommands fullScreenWindowCommands;
        private readonly SequenceWindowCommands sequenceWindowCommands;
        private uint rows;
        private uint columns;

        public FullScreenWindowViewModel(
            Func<SplitControlViewModelParameters, ISplitControlViewModel> splitProvider,
            Func<SequenceControlViewModelParameters, ISequenceControlViewModel> sequenceProvider,
            IFullScreenSettingsService fullScreenSettingsService,
            IVideoStretchSetting videoStretchSetting,
            IPreferHigherQualityVideoSetting preferHigherQualityVideoSetting,
            IDefaultFullScreenSplitSizeSetting splitSizeSetting,
            LiveView.Private.SplitViewOpenedNotifier splitViewOpenedNotifier,
            IMouseCursorHandler mouseCursorHandler)
        {
            this.splitProvider = splitProvider;
            this.sequenceProvider = sequenceProvider;
            this.fullScreenSettingsService = fullScreenSettingsService;
            this.videoStretchSetting = videoStretchSetting;
            this.preferHigherQualityVideoSetting = preferHigherQualityVideoSetting;
            this.splitSizeSetting = splitSizeSetting;
            this.splitViewOpenedNotifier = splitViewOpenedNotifier;
            this.mouseCursorHandler = mouseCursorHandler;

            // The split size comes as the command parameter: the number of rows (and columns).
            var showSplitCommand = new RelayCommand(p => this.ShowSplit(Convert.ToUInt32(p, CultureInfo.InvariantCulture)));
            var exitCommand = new RelayCommand(() => this.Close());
            var toggleShowSequenceCommand = new RelayCommand(this.ToggleShowSequence, () => this.rows > 1);
            var changeStretchModeCommand = new RelayCommand(this.ChangeStretchMode);
            var changeStreamQualityCommand = new RelayCommand(this.ChangeStreamQuality);
            this.fullScreenWindowCommands = new FullScreenWindowCommands(showSplitCommand, exitCommand, toggleShowSequenceCommand, changeStretchModeCommand,
                changeStreamQualityCommand, () => this.preferHigherQualityVideoSetting.Value, () => this.rows);
            this.sequenceWindowCommands = new SequenceWindowCommands(showSplitCommand, exitCommand, toggleShowSequenceCommand, changeStretchModeCommand,
                changeStreamQualityCommand, () => !this.preferHigherQualityVideoSetting.Value);
            this.ExitCommand = exitCommand;

            this.rows = fullScreenSettingsService.DefaultSplitRows;
            this.columns = fullScreenSettingsService.DefaultSplitColumns;
            this.Content = this.splitProvider(new SplitControlViewModelParameters(this.fullScreenWindowCommands, this.rows, this.columns, null));
        }

        public string Title => Resources.SplitViewWindowViewModel_FullScreenText;

        public System.Windows.Input.ICommand ExitCommand { get; }

        /// <summary>
        /// The split or the sequence shown.
        /// </summary>
        public object Content
        {
            get => this.Get<object>();
            private set => this.Set(value);
        }

        public override void OnLoaded()
        {
            base.OnLoaded();
            this.splitViewOpenedNotifier.NotifySplitViewOpened();
            // The cursor hides while the mouse rests over the full screen, and shows again once it has closed.
            this.mouseCursorHandler.StartHideCursorTimer();
        }

        public override void OnUnloaded()
        {
            this.mouseCursorHandler.StopHideCursorTimer();
            base.OnUnloaded();
        }

        private void ShowSplit(uint size)
        {
            // The chosen size is kept as the size the next full screen opens with.
            this.rows = size;
            this.columns = size;
            this.splitSizeSetting.Value = new[] { size, size };
            this.Content = this.splitProvider(new SplitControlViewModelParameters(this.fullScreenWindowCommands, size, size, null));
        }

        private void ToggleShowSequence()
        {
            if (this.Content is ISequenceControlViewModel)
            {
                this.ShowSplit(this.rows);
                return;
            }

            // A sequence needs at least one real camera among the split's cells.
            if (this.fullScreenSettingsService.GetCameras(this.rows, this.columns).Any(camera => !(camera is EmptyCamera)))
            {
                this.Content = this.sequenceProvider(new SequenceControlViewModelParameters(this.sequenceWindowCommands, this.rows, this.columns));
            }
        }

        private void ChangeStretchMode()
        {
            var isStretching = !this.videoStretchSetting.Value;
            this.videoStretchSetting.Value = isStretching;
            (this.Content as ISplitControlViewModel)?.ChangeStretchMode(isStretching);
            (this.Content as ISequenceControlViewModel)?.ChangeStretchMode(isStretching);
        }

        private void ChangeStreamQuality()
        {
            this.preferHigherQualityVideoSetting.Value = !this.preferHigherQualityVideoSetting.Value;
            (this.Content as ISplitControlViewModel)?.ChangeStreamQuality();
            (this.Content as ISequenceControlViewModel)?.ChangeStreamQuality();
        }
    }
}
