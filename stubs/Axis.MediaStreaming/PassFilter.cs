// Stand-in for the maker's Axis.MediaStreaming library: base of the stand-in filters that pass frames on to Output.
namespace Axis.MediaStreaming
{
    using System;

    public abstract class PassFilter : IWriteFilter<MediaFrame>
    {
        public IWriteFilter<MediaFrame> Output { get; set; }

        public virtual void Start() => RequireOutput().Start();

        public virtual void Stop() => RequireOutput().Stop();

        public FilterInfo GetFilterInfo() => new FilterInfo(GetType().Name, 1);

        public virtual void Write(MediaFrame item) => RequireOutput().Write(item);

        protected IWriteFilter<MediaFrame> RequireOutput() =>
            Output ?? throw new InvalidOperationException(GetType().Name + " has no output filter.");
    }
}
