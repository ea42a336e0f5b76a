// Stand-in for the maker's Axis.Vapix.Vmd API: a trigger of a motion detection profile (an include area
// given as [x, y] points in -1..1 coordinates).
namespace Axis.Vapix.Vmd
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

    public class Vmd4Trigger
    {
        public Vmd4Trigger(string type, [JsonProperty("Data")] IList<List<double>> triggerData)
        {
            Type = type;
            Data = triggerData;
        }

        public string Type { get; }

        public IList<List<double>> Data { get; }
    }
}
