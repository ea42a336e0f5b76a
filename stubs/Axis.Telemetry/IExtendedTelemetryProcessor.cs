// Stand-in for the maker's telemetry library: a processor that may change or drop an item before it
// is sent.
namespace Telvonex.Telemetry
{
    public interface IExtendedTelemetryProcessor
    {
        /// <summary>Returns false to drop the item.</summary>
        bool Process(TelemetryItem item);
    }
}
