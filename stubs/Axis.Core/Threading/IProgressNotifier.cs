// Stand-in for the maker's Axis.Core threading library: tells listeners of new progress values.
namespace Axis.Core.Threading
{
    using System;

    public interface IProgressNotifier<T>
    {
        event EventHandler<EventArgs<T>> NewProgress;
    }
}
