// Stand-in for the maker's Axis.Vapix.Vmd API: one motion detection profile (triggers and filters) of a camera.
namespace Axis.Vapix.Vmd
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

    public class Vmd4Profile
    {
        [JsonConstructor]
        public Vmd4Profile(string profileTemplate, int videoSourceIndex, int videoChannel, IList<Vmd4Trigger> triggers, IList<Vmd4Filter> filters)
        {
            Name = profileTemplate;
            Uid = videoSourceIndex;
            Camera = videoChannel;
            Triggers = triggers ?? new List<Vmd4Trigger>();
            Filters = filters ?? new List<Vmd4Filter>();
        }

        [JsonProperty("profileTemplate")]
        public string Name { get; }

        [JsonProperty("videoSourceIndex")]
        public int Uid { get; }

        [JsonProperty("videoChannel")]
        public int Camera { get; }

        public IList<Vmd4Trigger> Triggers { get; }

        public IList<Vmd4Filter> Filters { get; }
    }
}
