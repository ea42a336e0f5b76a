/*
 * Payload for adding a topic to a device, with the topic string required.
 */
using Newtonsoft.Json;

namespace NorraRia.Inventory.Devices.Private
{
	[JsonObject]
	internal class DeviceTopicToAddRequestDto
	{
		public DeviceTopicToAddRequestDto(string topic)
		{
			Topic = topic;
		}

		[JsonProperty(Required = Required.Always)]
		public string Topic { get; }
	}
}
