/*
 * Converts objects to and from JSON with Newtonsoft.Json, using one settings object for both
 * directions. The settings leave out default-valued members, handle dates as UTC and camel-case
 * property names through the custom resolver. That resolver exempts properties marked
 * Required.Always from the default-value omission and gives them an EmptyStringToNullValueProvider
 * as their value provider.
 */
using NorraRia.Common;
using Axis.Core.Contracts;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Reflection;

namespace NorraRia.Common.Private
{
    internal class JsonSerializer : IJsonSerializer
    {
        private readonly JsonSerializerSettings serializerSettings = new JsonSerializerSettings();

        public JsonSerializer()
        {
            serializerSettings.DefaultValueHandling = DefaultValueHandling.Ignore; // Needed especially for updatefolder optional parameter handling
            serializerSettings.DateTimeZoneHandling = DateTimeZoneHandling.Utc;
            serializerSettings.ContractResolver = new CustomContractResolver();
        }

        public string SerializeObject(object value)
        {
            value.RequiresNotNull();
            return JsonConvert.SerializeObject(value, serializerSettings);
        }

        public T DeserializeObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, serializerSettings);
        }
    }

    internal class CustomContractResolver : CamelCasePropertyNamesContractResolver
    {
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);

            // A required property must be written even when it holds null or a default value, so
            // the global Ignore setting is overridden for it here.
            if (property.Required == Required.Always)
            {
                property.DefaultValueHandling = DefaultValueHandling.Include;
                property.ValueProvider = new EmptyStringToNullValueProvider(member as PropertyInfo);
            }
            return property;
        }
    }
}
