// Stand-in for the devices' I/O port CGI (/axis-cgi/io/port.cgi) on the simulated devices, for operator accounts and up:
// action=<port>:/ sets an output port (numbered from 1) active, <port>:\ inactive, and <port>:/<ms>\ pulses it active
// for the milliseconds. The device announces each change of the port (SimulatedDevice.SetOutput).
namespace Axis.Vapix.Simulation
{
    using System;
    using System.Globalization;
    using System.Text.RegularExpressions;

    internal static class SimulatedPortCgi
    {
        private static readonly Regex Action = new Regex(@"^(\d+):([/\\])(?:(\d+)([/\\]))?$");

        [SimulatedHttpRoute("/axis-cgi/io/port.cgi")]
        internal static SimulatedHttpResponse Port(SimulatedDevice device, SimulatedHttpRequest request)
        {
            var refusal = SimulatedHttpResponse.Refusal(device, request, UserGroup.Operator);
            if (refusal != null)
            {
                return refusal;
            }

            var match = Action.Match(request.Query.TryGetValue("action", out var action) ? action : string.Empty);
            if (!match.Success)
            {
                return new SimulatedHttpResponse(400, "Error: invalid action.");
            }

            var port = int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
            if (!string.Equals(device.GetParameter($"IOPort.I{port - 1}.Direction"), "output", StringComparison.OrdinalIgnoreCase))
            {
                return new SimulatedHttpResponse(400, $"Error: port {port} is no output.");
            }

            var active = match.Groups[2].Value == "/";
            if (match.Groups[3].Success && match.Groups[4].Value != match.Groups[2].Value)
            {
                device.SetOutput(port, active);
                var pulse = TimeSpan.FromMilliseconds(int.Parse(match.Groups[3].Value, CultureInfo.InvariantCulture));
                System.Threading.Tasks.Task.Delay(pulse).ContinueWith(_ => device.SetOutput(port, !active));
            }
            else
            {
                device.SetOutput(port, active);
            }

            return new SimulatedHttpResponse(200, "OK");
        }
    }
}
