// Stand-in for the maker's Axis.Core progress reporting contract: a sink that long operations report progress to.
namespace Axis.Core.Threading
{
    public interface IProgressProducer<in T>
    {
        void Report(T value);
    }
}
