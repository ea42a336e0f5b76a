using NorraRia.Common;
using Newtonsoft.Json;

namespace NorraRia.Inventory.Devices
{
	[JsonObject]
	public class DeviceTopicsResponseDto
	{
		/// <summary>
		/// The JSON "device" and "id" names are mapped to DeviceId and TopicId below; the constructor
		/// parameters match those property names.
		/// </summary>
		public DeviceTopicsResponseDto(ReferenceDto deviceId, string topicId, string topic)
		{
			DeviceId = deviceId;
			TopicId = topicId;
			Topic = topic;
		}

		[JsonProperty("device", Required = Required.Always)]
		public ReferenceDto DeviceId { get; }

		[JsonProperty("id", Required = Required.Always)]
		public string TopicId { get; }

		[JsonProperty(Required = Required.Always)]
		public string Topic { get; }
	}
}
