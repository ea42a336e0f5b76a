/*
 * Supplies device discovery options as a read-only setting whose value is a newly constructed
 * DiscoveryOptionsSettings.
 */
using CameraCompanion.Devices.Discovery.Private;
using Common.Settings;

namespace CameraCompanion.Settings
{
    internal class DiscoveryOptions : ApplicationReadOnlySetting<DiscoveryOptionsSettings>, IDiscoveryOptionsSettings
    {
        public DiscoveryOptions() : base(new DiscoveryOptionsSettings())
        {
        }
    }
}
