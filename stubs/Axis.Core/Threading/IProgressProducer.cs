// Stand-in for the maker's Axis.Core threading library: progress that work reports and listeners hear.
namespace Axis.Core.Threading
{
    public interface IProgressProducer<T> : IProgressNotifier<T>
    {
        void Report(T value);
    }
}
