/*
 * Immutable value holders for NorraRia device data. NorraRiaDeviceInfo requires all five strings
 * to be non-blank, while DeviceEventTopicInfo accepts any values.
 */
using Axis.Core.Contracts;

namespace CameraCompanion.NorraRia.Devices
{
    public class DeviceEventTopicInfo
    {
        public DeviceEventTopicInfo(string id, string topic)
        {
            Id = id;
            Topic = topic;
        }

        public string Id { get; }
        public string Topic { get; }
    }

    public class NorraRiaDeviceInfo
    {
        public NorraRiaDeviceInfo(string id, string serialNumber, string agentId, string name, string address)
        {
            // All checks run before any property is assigned, so a constructed instance has no
            // null or whitespace values.
            Parameter.RequiresNotNullOrWhiteSpace(id);
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);
            Parameter.RequiresNotNullOrWhiteSpace(agentId);
            Parameter.RequiresNotNullOrWhiteSpace(name);
            Parameter.RequiresNotNullOrWhiteSpace(address);

            Id = id;
            SerialNumber = serialNumber;
            AgentId = agentId;
            Name = name;
            Address = address;
        }

        public string Id { get; }
        public string SerialNumber { get; }
        public string AgentId { get; }
        public string Name { get; }
        public string Address { get; }
    }
}
