/*
 * Holds one identifier that Json.NET always requires, written and read under the lowercase key
 * "id".
 */
using Newtonsoft.Json;

namespace NorraRia.Common
{
    [JsonObject]
    public class ReferenceDto
    {
        public ReferenceDto(string id)
        {
            Id = id;
        }

        [JsonProperty( "id", Required = Required.Always)]
        public string Id { get; }
    }
}
