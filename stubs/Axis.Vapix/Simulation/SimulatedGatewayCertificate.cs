// Stand-in for the recorder's gateway add-on (axis-sultangateway): while the add-on runs on a simulated
// device, the device answers /gateway/certificate with the gateway's certificate (PEM in JSON), made
// once for the device; without it nothing answers there.
namespace Axis.Vapix.Simulation
{
    using System;
    using System.Linq;
    using Axis.Vapix.DeviceService;
    using Newtonsoft.Json.Linq;

    public partial class SimulatedDevice
    {
        [Newtonsoft.Json.JsonProperty]
        internal byte[] GatewayCertificate { get; set; }
    }

    internal static class SimulatedGatewayCertificate
    {
        [SimulatedHttpRoute("/gateway/certificate")]
        private static SimulatedHttpResponse Certificate(SimulatedDevice device, SimulatedHttpRequest request)
        {
            lock (device.Applications)
            {
                if (!device.Applications.Any(a => a.Name == "axis-sultangateway" && a.Running))
                {
                    return new SimulatedHttpResponse(404, "Not found");
                }

                device.GatewayCertificate = device.GatewayCertificate
                    ?? SelfSignedCertificate.Create("gateway " + device.SerialNumber, DateTime.UtcNow.AddDays(-1), DateTime.UtcNow.AddYears(5));
            }

            var pem = "-----BEGIN CERTIFICATE-----\n" + Convert.ToBase64String(device.GatewayCertificate, Base64FormattingOptions.InsertLineBreaks)
                + "\n-----END CERTIFICATE-----\n";
            return SimulatedHttpResponse.Json(new JObject { ["Certificate"] = pem }.ToString());
        }
    }
}
