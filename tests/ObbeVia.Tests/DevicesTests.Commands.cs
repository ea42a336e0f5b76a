using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.Simulation;
using CameraCompanion.Devices.Discovery;
using CameraCompanion.Devices.Discovery.Private;
using CameraCompanion.Devices.Discovery.Private.Bonjour;
using CameraCompanion.Devices.Discovery.Private.Bonjour.Private;
using Common.Net;
using Xunit;

namespace ObbeVia.Tests
{
    public class DevicesCommandsTests
    {
        [Fact]
        public async Task Discovery_Bonjour_FindsTheSimulatedCamerasAndRecorder()
        {
            SimulatedDevices.Reset();
            using (var responder = new SimulatedDiscoveryResponder())
            {
                responder.Start();
                var bonjour = new BonjourService(new BonjourParser(), new NetworkHelper(),
                    new IBonjourSearchInfo[] { new BonjourCameraSearchInfo(), new BonjourNasSearchInfo(), new BonjourPritaRoSearchInfo() }, new DiscoveryMediator());
                var found = new ConcurrentDictionary<string, DiscoveredDevice>();
                using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(3)))
                {
                    await bonjour.SearchAsync(d => found[d.Identifier] = d, new[] { DeviceType.Camera, DeviceType.PritaRo }, cts.Token);
                }

                Assert.Equal(SimulatedDevices.All.Select(d => d.SerialNumber).OrderBy(s => s), found.Keys.OrderBy(s => s));
                Assert.Equal("127.0.0.11", found["ACCC8E000011"].Ipv4Address);
                Assert.Equal(DeviceType.PritaRo, found.Values.Single(d => SimulatedDevices.TryFindBySerialNumber(d.Identifier).ProductType == "Recorder").DeviceType);
            }
        }
    }
}
