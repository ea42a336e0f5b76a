namespace CameraCompanion.Recordings.Investigation.Private
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    using Axis.Core.Logging;
    using Axis.Core.Threading;
    using Axis.MediaStreaming;
    using Axis.UI.Mvvm;

    using CameraCompanion.Devices.TiltOrientations;
    using CameraCompanion.Media.Snapshot;
    using CameraCompanion.Media.Snapshot.Result;
    using CameraCompanion.Recordings.Export.Private.RecordingExport;
    using CameraCompanion.Recordings.Investigation.Private.StreamTranscoding;
    using CameraCompanion.Recordings.Playback;
    using CameraCompanion.Recordings.Timeline;

    using TiltOrientation = Telvonex.Dewarp.TiltOrientation;
    using DewarpData = Telvonex.Dewarp.DewarpData;
    using IDewarpSnapshotHelper = Telvonex.Dewarp.IDewarpSnapshotHelper;

    /// <summary>
    /// Decodes the frames of the selected camera's recording around the playback position when its
    /// view loads, and steps through them; the thumbnails show the frames before (upper) and after
    /// (lower) the shown one.
    /// </summary>
    internal class FrameByFrameControlViewModel : ViewModelBase, IFrameByFrameControlViewModel
    {
        /// <summary>
        /// Frames are decoded this long before and after the playback position, within the recording.
        /// </summary>
        private static readonly TimeSpan FrameSpan = TimeSpan.FromSeconds(2);
        private const int ThumbnailCount = 4;

        private readonly IPlaybackService playbackService;
        private readonly IClockService clockService;
        private readonly IRecordingClipService recordingClipService;
        private readonly IStreamTranscodeService streamTranscodeService;
        private readonly IBitmapLoader bitmapLoader;
        private readonly ITiltOrientationCache tiltOrientationCache;
        private readonly ISnapshotFileNamer snapshotFileNamer;
        private readonly ISnapshotFileWriter snapshotFileWriter;
        private readonly ISnapshotResultService snapshotResultService;
        private readonly IDewarpSnapshotHelper dewarpSnapshotHelper;
        private readonly List<Tuple<BitmapSource, DateTime>> frames = new List<Tuple<BitmapSource, DateTime>>();
        private CancellationTokenSource transcoding;

        public FrameByFrameControlViewModel(
            IPlaybackService playbackService,
            IClockService clockService,
            IRecordingClipService recordingClipService,
            IStreamTranscodeService streamTranscodeService,
            IBitmapLoader bitmapLoader,
            ITiltOrientationCache tiltOrientationCache,
            ISnapshotFileNamer snapshotFileNamer,
            ISnapshotFileWriter snapshotFileWriter,
            ISnapshotResultService snapshotResultService,
            IDewarpSnapshotHelper dewarpSnapshotHelper)
        {
            this.playbackService = playbackService;
            this.clockService = clockService;
            this.recordingClipService = recordingClipService;
            this.streamTranscodeService = streamTranscodeService;
            this.bitmapLoader = bitmapLoader;
            this.tiltOrientationCache = tiltOrientationCache;
            this.snapshotFileNamer = snapshotFileNamer;
            this.snapshotFileWriter = snapshotFileWriter;
            this.snapshotResultService = snapshotResultService;
            this.dewarpSnapshotHelper = dewarpSnapshotHelper;

            this.NextFrameCommand = new RelayCommand(() => this.Position++, () => this.Position < this.LastFramePosition);
            this.PreviousFrameCommand = new RelayCommand(() => this.Position--, () => this.Position > 0);
            this.SaveSnapshotCommand = new RelayCommandAsync(this.SaveSnapshotAsync, () => this.FrameItem?.HasImageFrame == true);
            this.RetryCommand = new RelayCommandAsync(this.LoadFramesAsync, () => this.HasTranscodingError);
            this.CloseCommand = new RelayCommand(() => this.Closed?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>
        /// Raised by CloseCommand; the dialog closes on it.
        /// </summary>
        public event EventHandler Closed;

        public ICommand NextFrameCommand { get; }

        public ICommand PreviousFrameCommand { get; }

        public RelayCommandAsync SaveSnapshotCommand { get; }

        public ICommand RetryCommand { get; }

        public ICommand CloseCommand { get; }

        public ObservableCollection<IFrameItemViewModel> UpperThumbnails { get; } = new ObservableCollection<IFrameItemViewModel>();

        public ObservableCollection<IFrameItemViewModel> LowerThumbnails { get; } = new ObservableCollection<IFrameItemViewModel>();

        public int Position
        {
            get => this.Get<int>();
            set
            {
                this.Set(Math.Max(0, Math.Min(value, this.LastFramePosition)));
                this.ShowFrames();
            }
        }

        public int LastFramePosition => Math.Max(0, this.frames.Count - 1);

        public IFrameItemViewModel FrameItem
        {
            get => this.Get<IFrameItemViewModel>();
            set => this.Set(value);
        }

        public bool IsTranscodingFrames
        {
            get => this.Get<bool>();
            set => this.Set(value);
        }

        public bool HasTranscodingError
        {
            get => this.Get<bool>();
            set => this.Set(value);
        }

        public double ProgressValue
        {
            get => this.Get<double>();
            set => this.Set(value);
        }

        public bool IsDewarpEffectSupported => this.TiltOrientation != TiltOrientation.Normal;

        public DewarpData DewarpData
        {
            get => this.Get<DewarpData>();
            set
            {
                this.Set(value);
                this.OnPropertyChanged(nameof(this.IsUsingDigitalPtz));
            }
        }

        public bool IsUsingDigitalPtz => this.IsDewarpEffectSupported && this.DewarpData != null;

        public TiltOrientation TiltOrientation
        {
            get => this.Get<TiltOrientation>();
            set
            {
                this.Set(value);
                this.OnPropertyChanged(nameof(this.IsDewarpEffectSupported));
                this.OnPropertyChanged(nameof(this.IsUsingDigitalPtz));
            }
        }

        public bool DisableDewarpKeyboardCapturing => true;

        public string SnapshotTakenPath
        {
            get => this.Get<string>();
            private set => this.Set(value);
        }

        public override void OnLoaded()
        {
            base.OnLoaded();
            this.LoadFramesAsync().FailOnFaulted();
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();
            this.transcoding?.Cancel();
        }

        public void ShowSnapshotTakenIndication(string path)
        {
            this.SnapshotTakenPath = path;
        }

        private async Task LoadFramesAsync()
        {
            this.transcoding?.Cancel();
            var cancellation = this.transcoding = new CancellationTokenSource();
            this.frames.Clear();
            this.HasTranscodingError = false;
            this.IsTranscodingFrames = true;
            this.ProgressValue = 0;
            try
            {
                var camera = this.playbackService.SelectedCamera;
                var position = this.clockService.Position;
                var clip = camera == null
                    ? null
                    : this.recordingClipService.GetExportClipsWithinInterval(camera.Id, new DateTimeInterval(position, position + FrameSpan)).FirstOrDefault();
                if (clip == null)
                {
                    Log.Info("No recording at the playback position {0}; no frames to step through.", position);
                    this.HasTranscodingError = true;
                    return;
                }

                this.TiltOrientation = Enum.TryParse(
                    (await this.tiltOrientationCache.GetTiltOrientationAsync(camera.Id)).ToString(), out TiltOrientation tilt) ? tilt : TiltOrientation.Normal;

                var start = position - FrameSpan < clip.ClipStartTime ? clip.ClipStartTime : position - FrameSpan;
                var stop = position + FrameSpan > clip.ClipStopTime ? clip.ClipStopTime : position + FrameSpan;
                var progress = new Axis.Core.Threading.Progress<double>(value => this.ProgressValue = value);
                var jpegFrames = await this.streamTranscodeService.GetImagesAsync(camera, clip.RecordingId, start, stop, progress, cancellation.Token);
                if (cancellation.IsCancellationRequested)
                {
                    return;
                }

                this.frames.AddRange(jpegFrames.Select(frame => Tuple.Create((BitmapSource)this.bitmapLoader.Load(frame.GetData()), frame.StartTime)));
                this.HasTranscodingError = this.frames.Count == 0;

                // Opens at the last frame at or before the playback position.
                var shown = this.frames.FindLastIndex(frame => frame.Item2 <= position);
                this.Position = shown < 0 ? 0 : shown;
                this.OnPropertyChanged(nameof(this.LastFramePosition));
            }
            catch (Exception e) when (e.IsNotFatal() && !(e is OperationCanceledException))
            {
                Log.Warn(e, "Decoding the recording frames failed.");
                this.HasTranscodingError = true;
            }
            finally
            {
                this.IsTranscodingFrames = false;
            }
        }

        private void ShowFrames()
        {
            var position = this.Get<int>(nameof(this.Position));
            this.UpperThumbnails.Clear();
            this.LowerThumbnails.Clear();
            if (this.frames.Count == 0)
            {
                this.FrameItem = null;
                return;
            }

            this.FrameItem = this.CreateItem(position, 0);
            for (var index = Math.Max(0, position - ThumbnailCount); index < position; index++)
            {
                this.UpperThumbnails.Add(this.CreateItem(index, index - position));
            }

            for (var index = position + 1; index <= Math.Min(this.LastFramePosition, position + ThumbnailCount); index++)
            {
                this.LowerThumbnails.Add(this.CreateItem(index, index - position));
            }
        }

        private IFrameItemViewModel CreateItem(int index, int offset) =>
            new FrameItemViewModel(this.frames[index].Item1, this.frames[index].Item2, index, offset, target => this.Position = target);

        private async Task SaveSnapshotAsync()
        {
            var path = this.snapshotFileNamer.CreateSnapshotFilePath(this.playbackService.SelectedCamera.Name, this.FrameItem.FrameTime);
            // A fisheye frame seen dewarped is saved as seen; the helper reads four bytes a pixel.
            var frame = this.IsUsingDigitalPtz
                ? await this.dewarpSnapshotHelper.CreateDewarpedSnapshotAsync(this.DewarpData, new FormatConvertedBitmap(this.FrameItem.Frame, PixelFormats.Pbgra32, null, 0))
                : this.FrameItem.Frame;
            var isSaved = await this.snapshotFileWriter.SaveSnapshotAsync(frame, path);
            this.snapshotResultService.GetPresenter(this, isSaved).ShowResult(path);
        }
    }
}
