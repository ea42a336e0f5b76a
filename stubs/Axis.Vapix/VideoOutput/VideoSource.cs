// Stand-in for the maker's Axis.Vapix video output API: one source a device can show on its video output.
namespace Axis.Vapix.VideoOutput
{
    public class VideoSource
    {
        public VideoSource(int id, string name)
        {
            Id = id;
            Name = name;
        }

        public int Id { get; }

        public string Name { get; }

        public override string ToString() => Name;
    }
}
