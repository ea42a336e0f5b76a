// Stand-in for the maker's Axis.Vapix stream profile API: one named stream profile of a device, its stream
// parameters as a query string (e.g. "videocodec=h264&resolution=1920x1080&fps=30").
namespace Axis.Vapix.StreamProfiles
{
    public class StreamProfile
    {
        public StreamProfile(string name, string description, string parameters)
        {
            Name = name;
            Description = description ?? string.Empty;
            Parameters = parameters ?? string.Empty;
        }

        public string Name { get; }

        public string Description { get; }

        public string Parameters { get; }
    }
}
