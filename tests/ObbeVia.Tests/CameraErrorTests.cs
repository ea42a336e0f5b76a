using System;
using System.Net;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.ErrorStatus;
using CameraCompanion.Cameras.ErrorStatus.Private;
using CameraCompanion.Devices.Storage.Disks;
using Xunit;

namespace ObbeVia.Tests
{
    public class CameraErrorTests
    {
        private static readonly Camera Door = new Camera(CameraId.NewId(), "Door", "ACCC8E000011", new NetworkCredential("root", "pass"), 0);

        [Fact]
        public async Task DiskFailureIsReportedAsStorageError()
        {
            var service = new CameraErrorService(null);
            ICameraError reported = null;
            using (service.CameraError.Subscribe(e => reported = e))
            {
                await service.ReportErrorAsync(Door, new DeviceDiskException("disk failed"));
            }

            Assert.IsType<StorageError>(reported);
            Assert.Equal(Door, reported.Camera);
        }

        [Fact]
        public async Task UnknownExceptionIsRethrownWithoutEntry()
        {
            var service = new CameraErrorService(null);
            var reported = false;
            using (service.CameraError.Subscribe(e => reported = true))
            {
                await Assert.ThrowsAsync<InvalidOperationException>(() => service.ReportErrorAsync(Door, new InvalidOperationException()));
            }

            Assert.False(reported);
        }
    }
}
