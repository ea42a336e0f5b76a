namespace Common.Telemetry
{
    using Common.Settings;

    /// <summary>
    /// Setting that tells whether telemetry is sent.
    /// </summary>
    public interface ISendTelemetrySetting : IReadWriteSetting<bool>
    {
    }
}
