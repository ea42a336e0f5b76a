/*
 * Records in the current user's registry whether the telemetry notification has been shown.
 */
using Common.OS;

namespace CameraCompanion.ApplicationWindow.Telemetry.Private
{
    internal class TelemetryNotificationService : ITelemetryNotificationService
    {
        private readonly IRegistryReader registryReader;
        private readonly IRegistryWriter registryWriter;

        public TelemetryNotificationService(IRegistryReader registryReader, IRegistryWriter registryWriter)
        {
            this.registryReader = registryReader;
            this.registryWriter = registryWriter;
        }

        public bool HasShown
        {
            // Any stored value counts as shown, whatever its type or content. Only a missing
            // value, read as null, means not shown.
            get => registryReader.ReadCurrentUser(@"Software\Axis Communications\ObbeVia", "TelemetryNotificationShown") != null;
            set
            {
                // Writes 1 when set to true, and a false assignment is ignored.
                if (value)
                {
                    registryWriter.WriteToCurrentUser(@"Software\Axis Communications\ObbeVia", "TelemetryNotificationShown", 1);
                }
            }
        }
    }
}
