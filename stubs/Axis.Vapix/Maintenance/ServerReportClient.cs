// Stand-in for the maker's Axis.Vapix device API: the simulated device writes its identity and
// parameters as the report; an admin account is required.
namespace Axis.Vapix.Maintenance
{
    using System;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.Simulation;

    public class ServerReportClient : IServerReportClient
    {
        public Task<string> GenerateServerReportAsync(VapixDevice device, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            var simulated = SimulatedDevices.Authorize(device, UserGroup.Admin);
            var report = new StringBuilder();
            report.AppendLine($"Server report for {simulated.Model} {simulated.SerialNumber}, firmware {simulated.Firmware}");
            report.AppendLine($"Date: {simulated.UtcNow:u}");
            foreach (var parameter in simulated.GetParameters(Enumerable.Empty<string>()).OrderBy(p => p.Key, StringComparer.Ordinal))
            {
                report.AppendLine($"root.{parameter.Key}={parameter.Value}");
            }

            return Task.FromResult(report.ToString());
        }
    }
}
