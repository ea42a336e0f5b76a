// Stand-in for the devices' own plain HTTP answers the program asks without the Vapix clients: the brand
// lookup every device answers (without log-in) from its brand parameters, and the recorder's gateway,
// which lists and adds the devices it relays (Basic log-in of a recorder administrator).
namespace Axis.Vapix.Simulation
{
    using System;
    using System.Linq;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    internal static class SimulatedRecorderHttpRoutes
    {
        [SimulatedHttpRoute("/axis-cgi/prod_brand_info/getbrand.cgi")]
        private static SimulatedHttpResponse Brand(SimulatedDevice device, SimulatedHttpRequest request)
        {
            var brand = device.GetParameter("Brand.Brand") ?? string.Empty;
            var shortName = device.GetParameter("Brand.ProdShortName");
            var answer = new JObject
            {
                ["Brand"] = new JObject
                {
                    ["Brand"] = brand,
                    ["ProdFullName"] = device.GetParameter("Brand.ProdFullName") ?? $"{brand} {shortName}".Trim(),
                    ["ProdShortName"] = shortName,
                    ["ProdNbr"] = device.GetParameter("Brand.ProdNbr"),
                    ["ProdType"] = device.GetParameter("Brand.ProdType"),
                },
            };
            return SimulatedHttpResponse.Json(answer.ToString(Formatting.None));
        }

        /// <summary>The simulated device of that serial number when the recorder's gateway lists it (the recorder relays it), else null.</summary>
        internal static SimulatedDevice Relayed(SimulatedDevice recorder, string serialNumber)
        {
            var devices = recorder.Table("GatewayDevices", () => new JArray());
            lock (devices)
            {
                return devices.Any(d => string.Equals((string)d["Serial"], serialNumber, StringComparison.OrdinalIgnoreCase))
                    ? SimulatedDevices.TryFindBySerialNumber(serialNumber)
                    : null;
            }
        }

        [SimulatedHttpRoute("/gateway/devices")]
        private static SimulatedHttpResponse Gateway(SimulatedDevice device, SimulatedHttpRequest request)
        {
            if (!device.HasCapability("Storage"))
            {
                return new SimulatedHttpResponse(404, "Not found");
            }

            var refusal = SimulatedHttpResponse.Refusal(device, request, UserGroup.Admin);
            if (refusal != null)
            {
                return refusal;
            }

            var devices = device.Table("GatewayDevices", () => new JArray());
            lock (devices)
            {
                if (request.Method == "POST")
                {
                    JArray added;
                    try
                    {
                        added = JArray.Parse(request.Body);
                    }
                    catch (JsonException e)
                    {
                        return new SimulatedHttpResponse(400, e.Message);
                    }

                    foreach (var entry in added.OfType<JObject>())
                    {
                        devices.Where(d => (string)d["Serial"] == (string)entry["Serial"]).ToList().ForEach(d => d.Remove());
                        devices.Add(entry);
                    }
                }

                return SimulatedHttpResponse.Json(devices.ToString(Formatting.None));
            }
        }
    }
}
