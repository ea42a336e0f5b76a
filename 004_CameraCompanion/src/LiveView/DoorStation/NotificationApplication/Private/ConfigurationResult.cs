/*
 * Carries a parsed configuration for one device: the key hash, the secret and the chosen event
 * names. The constructor enforces that nothing is null, that both strings hold non-whitespace text
 * and that at least one event name is present.
 */
using System.Collections.Generic;
using Axis.Core.Contracts;
using CameraCompanion.Devices;

namespace CameraCompanion.LiveView.DoorStation.NotificationApplication.Private
{
    internal class ConfigurationResult
    {
        public ConfigurationResult(Device device, string nskeyHash, string secret, IReadOnlyList<string> eventNames)
        {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNullOrWhiteSpace(nskeyHash);
            Parameter.RequiresNotNullOrWhiteSpace(secret);
            Parameter.RequiresNotNull(eventNames);
            // An empty event list is rejected, so every result names one or more events.
            Parameter.Requires(eventNames.Count > 0);

            Device = device;
            NskeyHash = nskeyHash;
            Secret = secret;
            EventNames = eventNames;
        }

        public Device Device { get; }
        public string NskeyHash { get; }
        public string Secret { get; }
        public IReadOnlyList<string> EventNames { get; }
    }
}
