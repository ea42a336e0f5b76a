// Stand-in for the maker's Axis.Core threading library: event data holding one value.
namespace Axis.Core.Threading
{
    using System;

    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T data)
        {
            Data = data;
        }

        public T Data { get; }
    }
}
