// Stand-in for the maker's Axis.Vapix recorder storage API: a share as the recorder lists it.
namespace Axis.Vapix.Nvr.Storage
{
    public class NvrListedNetworkShare
    {
        public string Path { get; set; }

        public string Mac { get; set; }

        public string UserName { get; set; }

        public string Description { get; set; }

        public uint QuotaSizeMB { get; set; }

        public uint UsedSizeMB { get; set; }
    }
}
