// Stand-in for the maker's Axis.Vapix.Vmd API: a filter of a motion detection profile. Its data is kept
// as the JSON the device sends (a number, or an array of numbers or points).
namespace Axis.Vapix.Vmd
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class Vmd4Filter
    {
        [JsonConstructor]
        public Vmd4Filter(string type, bool active, object data)
        {
            Type = type;
            Active = active;
            Data = data == null ? null : JToken.FromObject(data);
        }

        public string Type { get; }

        public bool Active { get; }

        public JToken Data { get; }
    }
}
