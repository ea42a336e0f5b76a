/*
 * Holds an immutable id and name pair, each passed through Parameter.RequiresNotNullOrWhiteSpace
 * in the constructor before being stored.
 */
using Axis.Core.Contracts;

namespace CameraCompanion.Devices.Applications.NorraRiaAgent.Configuration
{
    public class CommunicationAgent
    {
        public CommunicationAgent(string id, string name)
        {
            Parameter.RequiresNotNullOrWhiteSpace(id);
            Parameter.RequiresNotNullOrWhiteSpace(name);
            Id = id;
            Name = name;
        }

        public string Id { get; }

        public string Name { get; }
    }
}
