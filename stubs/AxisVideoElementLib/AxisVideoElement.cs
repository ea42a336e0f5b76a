// Stand-in for the maker's AxisVideoElementLib (the WPF video element that decodes and renders the
// stream). Renderer: a plain element that keeps its settings and walks its player states; it draws nothing.
using System;
using System.Threading.Tasks;
using System.Windows;

namespace AxisVideoElementLib
{
    public class AxisVideoElement : FrameworkElement
    {
        private VideoPlayerState state = VideoPlayerState.Uninitialized;

        public event EventHandler<BufferingChangedEventArgs> BufferingChanged;

        public event EventHandler<GraphErrorArgs> GraphError;

        public event EventHandler MediaEnded;

        public event EventHandler<GraphStateChangedEventArgs> StateChanged;

        public int DewarpOutputHeight { get; set; }

        public bool ForceSoftwareRendering { get; set; }

        public bool RenderAudio { get; set; } = true;

        public RenderHardwareStrategy SelectedRenderHardwareStrategy { get; private set; }

        public int NaturalWidth { get; private set; }

        public int NaturalHeight { get; private set; }

        public bool UseDewarpingTransform { get; set; }

        public int Volume { get; set; }

        public bool IsMuted { get; set; }

        public H264QualityMode AxisH264QualityMode { get; set; } = H264QualityMode.Default;

        public double SpeedRatio { get; set; } = 1;

        public uint AdapterId { get; set; }

        public bool UseHardwareDecoding { get; set; }

        public TimeSpan Position { get; set; }

        public bool HasAudio { get; private set; }

        public string Source { get; private set; }

        public void SelectRenderHardwareStrategy(RenderHardwareStrategy strategy) => SelectedRenderHardwareStrategy = strategy;

        /// <summary>No native transform exists without the renderer.</summary>
        public IntPtr GetDewarpingTransform() => IntPtr.Zero;

        public void Play() => SetState(VideoPlayerState.Playing);

        public void Pause() => SetState(VideoPlayerState.Paused);

        public void PosterFramePause() => SetState(VideoPlayerState.Paused);

        public void Stop() => SetState(VideoPlayerState.Stopped);

        public void Close()
        {
            Source = null;
            SetState(VideoPlayerState.Closed);
        }

        public IAsyncResult BeginOpen(string url, AsyncCallback callback, object asyncState)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out _))
            {
                throw new AxisVideoException(AxisVideoErrorCategory.Source, 0x80004005, "Invalid url: " + url);
            }

            Source = url;
            SetState(VideoPlayerState.Opening);
            var task = Task.Factory.StartNew(_ => { }, asyncState);
            task.ContinueWith(t => Dispatcher.BeginInvoke(new Action(() => callback?.Invoke(t))));
            return task;
        }

        public void EndOpen(IAsyncResult result)
        {
            ((Task)result).Wait();
            SetState(VideoPlayerState.Stopped);
        }

        protected virtual void OnMediaEnded() => MediaEnded?.Invoke(this, EventArgs.Empty);

        protected virtual void OnGraphError(GraphErrorArgs args) => GraphError?.Invoke(this, args);

        protected virtual void OnBufferingChanged(bool isBuffering) => BufferingChanged?.Invoke(this, new BufferingChangedEventArgs(isBuffering));

        private void SetState(VideoPlayerState newState)
        {
            if (state == newState)
            {
                return;
            }

            state = newState;
            StateChanged?.Invoke(this, new GraphStateChangedEventArgs(newState));
        }
    }
}
