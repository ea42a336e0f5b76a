// Stand-in for the maker's Axis.MediaStreaming library: the thread that runs a filter chain's source, and its runner.
namespace Axis.MediaStreaming
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    public class ErrorOccurredEventArgs : EventArgs
    {
        public ErrorOccurredEventArgs(Exception error)
        {
            Error = error;
        }

        public Exception Error { get; }
    }

    public interface IFilterThread
    {
        event EventHandler Started;

        event EventHandler Stopped;

        event EventHandler<ErrorOccurredEventArgs> ErrorOccurred;

        void Start();

        void Interrupt();
    }

    public class ByteFilterThread : IFilterThread
    {
        private readonly ThreadPriority priority;
        private readonly CancellationTokenSource interruption = new CancellationTokenSource();
        private Thread thread;

        public ByteFilterThread(ThreadPriority priority, int bufferSize)
        {
            this.priority = priority;
            BufferSize = bufferSize;
        }

        public event EventHandler Started;

        public event EventHandler Stopped;

        public event EventHandler<ErrorOccurredEventArgs> ErrorOccurred;

        public string ThreadName { get; set; }

        public int BufferSize { get; }

        /// <summary>The source the RTSP client initializer attaches; it runs until the token is cancelled or its stream ends.</summary>
        internal Action<CancellationToken> Source { get; set; }

        public void Start()
        {
            if (Source == null)
            {
                throw new InvalidOperationException("No source is attached to the filter thread.");
            }

            thread = new Thread(Run) { IsBackground = true, Priority = priority, Name = ThreadName };
            thread.Start();
        }

        public void Interrupt() => interruption.Cancel();

        private void Run()
        {
            Started?.Invoke(this, EventArgs.Empty);
            try
            {
                Source(interruption.Token);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                ErrorOccurred?.Invoke(this, new ErrorOccurredEventArgs(e));
            }

            Stopped?.Invoke(this, EventArgs.Empty);
        }
    }

    public interface IFilterChainRunner
    {
        Task ExecuteAsync(CancellationToken ct);
    }

    /// <summary>Starts the thread and completes when it stops; an error of the thread is thrown from ExecuteAsync, and a cancelled run ends in OperationCanceledException.</summary>
    public class FilterChainRunner : IFilterChainRunner
    {
        private readonly IFilterThread filterThread;

        public FilterChainRunner(IFilterThread filterThread)
        {
            this.filterThread = filterThread;
        }

        public async Task ExecuteAsync(CancellationToken ct)
        {
            var completion = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            Exception error = null;
            EventHandler<ErrorOccurredEventArgs> onError = (s, e) => error = e.Error;
            EventHandler onStopped = (s, e) => completion.TrySetResult(true);
            filterThread.ErrorOccurred += onError;
            filterThread.Stopped += onStopped;
            try
            {
                using (ct.Register(filterThread.Interrupt))
                {
                    filterThread.Start();
                    await completion.Task.ConfigureAwait(false);
                }
            }
            finally
            {
                filterThread.ErrorOccurred -= onError;
                filterThread.Stopped -= onStopped;
            }

            ct.ThrowIfCancellationRequested();
            if (error != null)
            {
                throw error as MediaException ?? new MediaException("The filter chain failed.", error);
            }
        }
    }
}
