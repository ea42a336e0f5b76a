// Stand-in for the maker's Axis.Core threading library: progress whose reports go to a handler
// (if given) and to the NewProgress listeners.
namespace Axis.Core.Threading
{
    using System;

    public partial class Progress<T> : IProgressProducer<T>
    {
        private readonly Action<T> handler;

        public Progress()
        {
        }

        public Progress(Action<T> handler)
        {
            this.handler = handler;
        }

        public event EventHandler<EventArgs<T>> NewProgress;

        public void Report(T value)
        {
            handler?.Invoke(value);
            NewProgress?.Invoke(this, new EventArgs<T>(value));
        }
    }
}
