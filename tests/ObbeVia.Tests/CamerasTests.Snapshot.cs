using System.Linq;
using System.Net;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.CollectionChanges.Private;
using CameraCompanion.Cameras.ErrorStatus;
using CameraCompanion.Cameras.ErrorStatus.Private;
using CameraCompanion.Cameras.Status;
using CameraCompanion.Cameras.Status.Private;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Devices.CollectionChanges.Private;
using CameraCompanion.Media.Audio.Configuration.Private;
using Xunit;

namespace ObbeVia.Tests
{
    /// <summary>The audio panel of a camera on the configuration page (the snapshot panel holds a WPF image and does not load under mono).</summary>
    public class CamerasSnapshotTests
    {
        [Fact]
        public void AudioPanel_CameraLosesContact_ShowsTheErrorStatus()
        {
            var changes = new DeviceCollectionChangeMediator();
            var status = new ConfigurationStatusService(new CameraErrorService(null), null, changes);
            var camera = new Camera(CameraId.NewId(), "Door", "ACCC8E000011", new NetworkCredential("root", "pass"), 0);
            var audio = new AudioConfigurationViewModel(camera, status, new Disposer(changes));

            status.NotifyStatus(new CameraConfigurationStatusNotification(camera.Id, Enumerable.Empty<OperationState>(), false, new NoContactError(camera)));

            Assert.Equal(ConfigurationStatus.NoContact, audio.ConfigurationStatusNotification.Status);
        }
    }
}
