/*
 * Keeps the stored send-telemetry setting and the live telemetry instance in step. Enabling or
 * disabling writes the setting first and then switches the instance. IsEnabled reads only the
 * setting, not the instance.
 */
using Telvonex.Telemetry;

namespace Common.Telemetry.Private
{
    internal class TelemetrySettingService : ITelemetrySettingService
    {
        private readonly ISendTelemetrySetting sendTelemetrySetting;
        private readonly ITelemetryInstance telemetryInstance;

        public TelemetrySettingService(ISendTelemetrySetting sendTelemetrySetting, ITelemetryInstance telemetryInstance)
        {
            this.sendTelemetrySetting = sendTelemetrySetting;
            this.telemetryInstance = telemetryInstance;
        }

        public bool IsEnabled => sendTelemetrySetting.Value;

        public void Enable()
        {
            sendTelemetrySetting.Value = true;
            telemetryInstance.Enable(false);
        }

        public void Disable()
        {
            sendTelemetrySetting.Value = false;
            telemetryInstance.Disable(false);
        }
    }
}
