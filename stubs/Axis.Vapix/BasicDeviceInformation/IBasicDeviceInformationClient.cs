// Stand-in for the maker's Axis.Vapix basic device information API: the properties a device tells
// without sign-in, read from the simulated device's state.
namespace Axis.Vapix.BasicDeviceInformation
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.Simulation;

    public interface IBasicDeviceInformationClient
    {
        Task<BasicDeviceProperties> GetAllPropertiesAsync(VapixDevice device, CancellationToken ct);
    }

    public class BasicDeviceProperties
    {
        public string Architecture { get; set; }
        public string HardwareId { get; set; }
        public string ProductVariant { get; set; }
        public Uri WebUrl { get; set; }
        public string ProductNumber { get; set; }
        public string SerialNumber { get; set; }
        public string Brand { get; set; }
        public string SystemOnChipSerialNumber { get; set; }
        public string SystemOnChip { get; set; }
        public string BuildDate { get; set; }
        public string ProductShortName { get; set; }
        public string FirmwareVersion { get; set; }
        public string ProductFullName { get; set; }
        public string ProductType { get; set; }
    }

    public class BasicDeviceInformationClient : IBasicDeviceInformationClient
    {
        public Task<BasicDeviceProperties> GetAllPropertiesAsync(VapixDevice device, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            var d = SimulatedDevices.Reach(device);
            var brand = d.GetParameter("Brand.Brand");
            return Task.FromResult(new BasicDeviceProperties
            {
                Architecture = d.GetParameter("Properties.System.Architecture"),
                HardwareId = d.HardwareId,
                ProductNumber = d.Model,
                SerialNumber = d.SerialNumber,
                Brand = brand,
                SystemOnChip = d.GetParameter("Properties.System.Soc"),
                ProductShortName = $"{brand} {d.Model}",
                ProductFullName = $"{brand} {d.Model}",
                FirmwareVersion = d.Firmware,
                ProductType = d.ProductType == "Recorder" ? "Network Video Recorder" : d.ProductType == "DoorStation" ? "Network Video Door Station" : "Network Camera",
            });
        }
    }
}
