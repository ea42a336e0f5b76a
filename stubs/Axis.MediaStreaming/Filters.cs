// Stand-in for the maker's Axis.MediaStreaming library: the filter contracts a chain is built from.
namespace Axis.MediaStreaming
{
    public interface IBaseFilter
    {
        void Start();

        void Stop();

        FilterInfo GetFilterInfo();
    }

    public interface IWriteFilter<in T> : IBaseFilter
    {
        void Write(T item);
    }

    public interface IMediaFrameWriteFilter : IWriteFilter<MediaFrame>
    {
    }

    public class FilterInfo
    {
        public FilterInfo(string name)
            : this(name, 0)
        {
        }

        public FilterInfo(string name, int outputCount)
        {
            Name = name;
            OutputCount = outputCount;
        }

        public string Name { get; }

        public int OutputCount { get; }

        public override string ToString() => Name;
    }
}
