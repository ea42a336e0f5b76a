namespace CameraCompanion.Recordings.Export.Private
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;

    using Axis.Core.DependencyInjection;
    using Axis.UI.Mvvm;

    using CameraCompanion.Cameras;
    using CameraCompanion.Common.UI.Progress;
    using CameraCompanion.Properties;
    using CameraCompanion.Recordings.Export.DigitalSignature;
    using CameraCompanion.Recordings.Export.DigitalSignature.Private;
    using CameraCompanion.Recordings.Export.ExportFormatSelection.Private;
    using CameraCompanion.Recordings.Export.Private.RecordingExport;
    using CameraCompanion.Recordings.Playback.Scheduling;
    using CameraCompanion.Recordings.Timeline;
    using CameraCompanion.Settings;

    /// <summary>
    /// Export mode of the recordings timeline. Two markers bound a span of the searched interval;
    /// their positions are fractions (0 to 1) of that interval, and their pixel offsets are taken
    /// against the part of it the timeline shows (ZoomStart to ZoomEnd) at TimelineWidthInPixels.
    /// The recordings of the cameras marked for export (else of the selected camera) inside the
    /// span are written to a folder the user chooses, under a progress dialog that can cancel it.
    /// The export options (file format, signature options) are shown with the export.
    /// Single instance: the timeline, its rows and the recordings page share this one.
    /// </summary>
    [SingleInstance]
    internal class ExportViewModel : ViewModelBase, IExportViewModel
    {
        private const double SmallExportAreaWidth = 100;

        private readonly IRecordingClipService recordingClipService;
        private readonly IRecordingExportService recordingExportService;
        private readonly IViewService viewService;
        private readonly IRecordingsDirectorySetting recordingsDirectorySetting;
        private readonly IShowDigitalSignatureOptions showDigitalSignatureOptions;
        private readonly IDigitalSignatureDialogViewModel digitalSignatureDialogViewModel;
        private readonly IProgressService progressService;
        private readonly List<IExportItem> exportItems = new List<IExportItem>();
        private IExportItem selectedExportItem;

        public ExportViewModel(
            IRecordingClipService recordingClipService,
            IRecordingExportService recordingExportService,
            IViewService viewService,
            IRecordingsDirectorySetting recordingsDirectorySetting,
            IShowDigitalSignatureOptions showDigitalSignatureOptions,
            IDigitalSignatureDialogViewModel digitalSignatureDialogViewModel,
            IProgressService progressService,
            ExportFormatControlViewModel exportFormatControlViewModel,
            DigitalSignatureControlViewModel digitalSignatureControlViewModel)
        {
            this.recordingClipService = recordingClipService;
            this.recordingExportService = recordingExportService;
            this.viewService = viewService;
            this.recordingsDirectorySetting = recordingsDirectorySetting;
            this.showDigitalSignatureOptions = showDigitalSignatureOptions;
            this.digitalSignatureDialogViewModel = digitalSignatureDialogViewModel;
            this.progressService = progressService;
            this.ExportFormatControlViewModel = exportFormatControlViewModel;
            this.DigitalSignatureControlViewModel = digitalSignatureControlViewModel;

            this.DateTimeInterval = new DateTimeInterval(DateTime.Now.Date.AddDays(-1), DateTime.Now.Date);

            this.ExportCommand = new RelayCommandAsync(this.ExportAsync, () => this.IsExportModeEnabled && this.GetCamerasToExport().Any());
            this.SaveCommand = new RelayCommand(() => this.IsExportModeEnabled = !this.IsExportModeEnabled, () => this.IsExportModeEnabled || this.CanEnterExportMode);
            this.CloseExportModeCommand = new RelayCommand(() => this.IsExportModeEnabled = false);
            this.FirstLeftCommand = new RelayCommand(() => this.FirstMarkerPosition -= this.MarkerStep);
            this.FirstRightCommand = new RelayCommand(() => this.FirstMarkerPosition += this.MarkerStep);
            this.SecondLeftCommand = new RelayCommand(() => this.SecondMarkerPosition -= this.MarkerStep);
            this.SecondRightCommand = new RelayCommand(() => this.SecondMarkerPosition += this.MarkerStep);
        }

        public RelayCommandAsync ExportCommand { get; }

        public ExportFormatControlViewModel ExportFormatControlViewModel { get; }

        public DigitalSignatureControlViewModel DigitalSignatureControlViewModel { get; }

        public ICommand CloseExportModeCommand { get; }

        public ICommand SaveCommand { get; }

        public ICommand FirstLeftCommand { get; }

        public ICommand FirstRightCommand { get; }

        public ICommand SecondLeftCommand { get; }

        public ICommand SecondRightCommand { get; }

        /// <summary>
        /// Export mode can only be entered for a selected camera with recordings in the interval;
        /// entering it puts the markers around the middle half of the shown part of the timeline.
        /// </summary>
        public bool IsExportModeEnabled
        {
            get => this.Get<bool>();
            set
            {
                if (value && !this.CanEnterExportMode)
                {
                    value = false;
                }

                if (value && !this.IsExportModeEnabled)
                {
                    var shown = this.ZoomEnd - this.ZoomStart;
                    this.FirstMarkerPosition = this.ToPosition(this.ZoomStart + TimeSpan.FromTicks(shown.Ticks / 4));
                    this.SecondMarkerPosition = this.ToPosition(this.ZoomStart + TimeSpan.FromTicks(shown.Ticks * 3 / 4));
                }

                this.Set(value);
                this.NotifyAllPropertiesChanged();
            }
        }

        public bool CanEnterExportMode => this.selectedExportItem?.Camera != null &&
                                          this.recordingClipService.CanExport(this.selectedExportItem.Camera.Id, this.DateTimeInterval);

        public Visibility ExportControlVisibility => this.IsExportModeEnabled ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// The shown part of the timeline; a new interval shows it whole.
        /// </summary>
        public DateTime ZoomStart
        {
            get => this.Get<DateTime>();
            set { this.Set(value); this.NotifyAllPropertiesChanged(); }
        }

        public DateTime ZoomEnd
        {
            get => this.Get<DateTime>();
            set { this.Set(value); this.NotifyAllPropertiesChanged(); }
        }

        public Visibility LeftOutsideIndicatorVisibility => this.LeftMarkerTime < this.ZoomStart && !this.AreBothMarkersOutside ? Visibility.Visible : Visibility.Collapsed;

        public Visibility RightOutsideIndicatorVisibility => this.RightMarkerTime > this.ZoomEnd && !this.AreBothMarkersOutside ? Visibility.Visible : Visibility.Collapsed;

        public Visibility BothMarkersOutsideVisibility => this.AreBothMarkersOutside ? Visibility.Visible : Visibility.Collapsed;

        public string SelectedCameraName
        {
            get
            {
                var cameras = this.GetCamerasToExport().ToList();
                return cameras.Count == 0 ? Resources.ExportViewModel_NoCameraSelectedForExport : string.Join(", ", cameras.Select(camera => camera.Name));
            }
        }

        public double FirstMarkerPosition
        {
            get => this.Get<double>();
            set { this.Set(Clamp(value)); this.NotifyAllPropertiesChanged(); }
        }

        public double SecondMarkerPosition
        {
            get => this.Get<double>();
            set { this.Set(Clamp(value)); this.NotifyAllPropertiesChanged(); }
        }

        public string ExportTimeText => Resources.ExportViewModel_ExportTimeText.AddSpaceSuffix() +
                                        $"{this.ExportInterval.Start:T} - {this.ExportInterval.End:T}".EncloseInParentheses();

        public bool IsPositionSwitched => this.FirstMarkerPosition > this.SecondMarkerPosition;

        public DateTimeInterval DateTimeInterval
        {
            get => this.Get<DateTimeInterval>();
            set
            {
                this.Set(value);
                this.ZoomStart = value.Start;
                this.ZoomEnd = value.End;
            }
        }

        public TimeSpan MarkerWidth
        {
            get => this.Get<TimeSpan>();
            set => this.Set(value);
        }

        public double FirstMarkerPixelPosition
        {
            get => this.ToPixels(this.ToTime(this.FirstMarkerPosition));
            set => this.FirstMarkerPosition = this.ToPosition(this.FromPixels(value));
        }

        public double SecondMarkerPixelPosition
        {
            get => this.ToPixels(this.ToTime(this.SecondMarkerPosition));
            set => this.SecondMarkerPosition = this.ToPosition(this.FromPixels(value));
        }

        public double ExportAreaWidth => this.RightMarkerPixelPosition - this.LeftMarkerPixelPosition;

        public bool IsSmallExportArea => this.ExportAreaWidth < SmallExportAreaWidth;

        public string SaveRecordingsButtonToolTipText => Resources.SaveRecordingsButtonToolTipText;

        public string SaveInformationMessage => Resources.ExportViewModel_SaveInformation;

        public double TimelineWidthInPixels
        {
            get => this.Get<double>();
            set { this.Set(value); this.NotifyAllPropertiesChanged(); }
        }

        public double RightMarkerPixelPosition => Math.Max(this.FirstMarkerPixelPosition, this.SecondMarkerPixelPosition);

        public double LeftMarkerPixelPosition => Math.Min(this.FirstMarkerPixelPosition, this.SecondMarkerPixelPosition);

        public string SaveRecordingsContextMenuButtonText => (this.GetCamerasToExport().Count() > 1
            ? Resources.ExportViewModel_SaveRecordingsFromSeveralCameras
            : Resources.ExportViewModel_Export).AddEllipsisSuffix();

        public string ExportInputGestureText => this.IsExportModeEnabled
            ? Resources.ExportViewModel_DisableExportInputGesture
            : Resources.ExportViewModel_EnableExportInputGesture;

        /// <summary>
        /// The marked span, from the earlier to the later marker.
        /// </summary>
        internal DateTimeInterval ExportInterval => this.LeftMarkerTime < this.RightMarkerTime
            ? new DateTimeInterval(this.LeftMarkerTime, this.RightMarkerTime)
            : new DateTimeInterval(this.LeftMarkerTime, this.LeftMarkerTime.AddTicks(1));

        private DateTime LeftMarkerTime => this.ToTime(Math.Min(this.FirstMarkerPosition, this.SecondMarkerPosition));

        private DateTime RightMarkerTime => this.ToTime(Math.Max(this.FirstMarkerPosition, this.SecondMarkerPosition));

        private bool AreBothMarkersOutside => this.RightMarkerTime < this.ZoomStart || this.LeftMarkerTime > this.ZoomEnd;

        /// <summary>
        /// A marker step is one marker width, as a fraction of the interval.
        /// </summary>
        private double MarkerStep => (double)this.MarkerWidth.Ticks / this.DateTimeInterval.Duration.Ticks;

        public void AddExportItem(IExportItem itemViewModel)
        {
            if (!this.exportItems.Contains(itemViewModel))
            {
                this.exportItems.Add(itemViewModel);
                itemViewModel.ExportStateChanged += this.OnExportStateChanged;
            }
        }

        public void RemoveExportItem(IExportItem itemViewModel)
        {
            itemViewModel.ExportStateChanged -= this.OnExportStateChanged;
            this.exportItems.Remove(itemViewModel);
            if (this.selectedExportItem == itemViewModel)
            {
                this.SelectedExportItemChanged(null);
            }

            this.NotifyAllPropertiesChanged();
        }

        /// <summary>
        /// Export mode is left when the newly selected camera has nothing to export.
        /// </summary>
        public void SelectedExportItemChanged(IExportItem itemViewModel)
        {
            this.selectedExportItem = itemViewModel;
            if (this.IsExportModeEnabled && !this.CanEnterExportMode)
            {
                this.IsExportModeEnabled = false;
            }

            this.NotifyAllPropertiesChanged();
        }

        /// <summary>
        /// The cameras marked for export, or the selected camera when none is marked.
        /// </summary>
        internal IEnumerable<Camera> GetCamerasToExport()
        {
            var marked = this.exportItems.Where(item => item.IsExporting).Select(item => item.Camera).ToList();
            return marked.Count > 0 || this.selectedExportItem?.Camera == null ? marked : new List<Camera> { this.selectedExportItem.Camera };
        }

        /// <summary>
        /// Clips of the span per camera; cameras without any are left out.
        /// </summary>
        internal Dictionary<Camera, IList<RecordingClip>> GetRecordingsToExport()
        {
            var interval = this.ExportInterval;
            return this.GetCamerasToExport()
                .Select(camera => new { camera, clips = (IList<RecordingClip>)this.recordingClipService.GetExportClipsWithinInterval(camera.Id, interval).ToList() })
                .Where(entry => entry.clips.Count > 0)
                .ToDictionary(entry => entry.camera, entry => entry.clips);
        }

        private async Task ExportAsync()
        {
            var recordingsToExport = this.GetRecordingsToExport();
            if (recordingsToExport.Count == 0)
            {
                this.viewService.ShowMessageBox(this, Resources.ExportViewModel_Export_Failed, Resources.ExportViewModel_Export_Title, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // With signature options shown, the user picks a password (or none) first; cancelling
            // that dialog cancels the export.
            string signaturePassword = null;
            if (this.showDigitalSignatureOptions.Value)
            {
                if (this.viewService.ShowDialog<DigitalSignatureDialog>(this, this.digitalSignatureDialogViewModel) != true)
                {
                    return;
                }

                signaturePassword = this.digitalSignatureDialogViewModel.IsSignWithPasswordSelected ? this.digitalSignatureDialogViewModel.Password : null;
            }

            var settings = new SaveFileDialogSettings
            {
                Title = Resources.ExportViewModel_Export_Title,
                Filter = Resources.Export_SaveFileFilter,
                InitialDirectory = this.recordingsDirectorySetting.Value,
                FileName = $"{Resources.ExportViewModel_Export} {this.ExportInterval.Start:yyyy-MM-dd HH.mm.ss}"
            };

            if (this.viewService.ShowSaveFileDialog(this, settings) != true)
            {
                return;
            }

            // The chosen name becomes the export folder; its parent is where the next export starts.
            this.recordingsDirectorySetting.Value = Path.GetDirectoryName(settings.FileName);
            // The export service copies the file player into the folder first, so the folder must exist.
            Directory.CreateDirectory(settings.FileName);

            // The dialog shows the export's progress; its cancel stops the export, which then deletes
            // the file it was writing.
            var progress = new Axis.Core.Threading.Progress<double>();
            var cancellation = new CancellationTokenSource();
            var result = await this.progressService.ShowProgressDialogAsync(
                this,
                this.recordingExportService.ExportRecordingsAsync(recordingsToExport, settings.FileName, signaturePassword, progress, cancellation.Token),
                Resources.ExportViewModel_Export_Title,
                this.ExportTimeText,
                progressNotifier: progress,
                cancelAction: cancellation.Cancel);
            var message = ToMessage(result);
            if (message != null)
            {
                this.viewService.ShowMessageBox(this, message, Resources.ExportViewModel_Export_Title, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else if (result == ExportResult.AllExportsSuccessful)
            {
                this.IsExportModeEnabled = false;
            }
        }

        private static string ToMessage(ExportResult result)
        {
            switch (result)
            {
                case ExportResult.AllExportsFailed:
                    return Resources.ExportViewModel_Export_Failed;
                case ExportResult.OneOrMoreFailed:
                    return Resources.ExportViewModel_Export_SomeFailed;
                case ExportResult.MediaRuntimeException:
                    return Resources.ExportViewModel_Export_MediaRuntimeException;
                default:
                    return null;
            }
        }

        private void OnExportStateChanged(object sender, EventArgs e)
        {
            this.NotifyAllPropertiesChanged();
        }

        private static double Clamp(double position) => Math.Max(0, Math.Min(1, position));

        private DateTime ToTime(double position) => this.DateTimeInterval.Start + TimeSpan.FromTicks((long)(this.DateTimeInterval.Duration.Ticks * position));

        private double ToPosition(DateTime time) => (double)(time - this.DateTimeInterval.Start).Ticks / this.DateTimeInterval.Duration.Ticks;

        private double ToPixels(DateTime time)
        {
            var shown = (this.ZoomEnd - this.ZoomStart).Ticks;
            return shown <= 0 ? 0 : (double)(time - this.ZoomStart).Ticks / shown * this.TimelineWidthInPixels;
        }

        private DateTime FromPixels(double pixels)
        {
            var shown = this.ZoomEnd - this.ZoomStart;
            return this.TimelineWidthInPixels <= 0 ? this.ZoomStart : this.ZoomStart + TimeSpan.FromTicks((long)(shown.Ticks * pixels / this.TimelineWidthInPixels));
        }
    }
}
