using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.DeviceConnection.Private;
using Xunit;

namespace ObbeVia.Tests
{
    public class MonitoredDevicesTests
    {
        [Fact]
        public void MaintenanceModeFreezesUpdatesUntilLeft()
        {
            var devices = new MonitoredDevices();
            devices.Add("ACCC8E000011");
            devices.Update("ACCC8E000011", ConnectionStatus.Ok);
            devices.EnableMaintenanceMode("ACCC8E000011");
            devices.Update("ACCC8E000011", ConnectionStatus.NoContact);
            Assert.Equal(ConnectionStatus.InMaintenance, devices.GetConnectionStatus("ACCC8E000011"));

            devices.DisableMaintenanceMode("ACCC8E000011", ConnectionStatus.Ok);
            Assert.Equal(ConnectionStatus.Ok, devices.GetConnectionStatus("ACCC8E000011"));
        }

        [Fact]
        public void UnmonitoredSerialReadsUnknownAndIgnoresUpdates()
        {
            var devices = new MonitoredDevices();
            devices.Update("ACCC8E000012", ConnectionStatus.Ok);
            Assert.Equal(ConnectionStatus.Unknown, devices.GetConnectionStatus("ACCC8E000012"));
        }
    }
}
