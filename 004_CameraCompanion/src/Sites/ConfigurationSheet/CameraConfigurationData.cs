/*
 * Immutable snapshot of one camera's configuration for a configuration sheet. The constructor
 * copies each argument into a get-only property and computes nothing.
 */
using System.IO;
using Axis.Core.Contracts;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Recordings.ActionRules;

namespace CameraCompanion.Sites.ConfigurationSheet
{
    public class CameraConfigurationData
    {
        public CameraConfigurationData(Camera camera, CameraGeneralData generalData, CameraRecordConfiguration continuousConfiguration, 
            CameraRecordConfiguration motionConfiguration, ConfigurationStatus status, 
            CameraStorageData cameraStorageData, int numberOfSdCardSlotsOnDevice, 
            Stream snapshotStream, string nvrAddress, TunnelInfo tunnelInfo)
        {
            // Only the camera and its general data are checked. Every other argument, including
            // both record configurations, storage data and tunnel info, may be null and is stored
            // as given.
            Parameter.RequiresNotNull(camera, "camera");
            Parameter.RequiresNotNull(generalData, "generalData");
            Camera = camera;
            GeneralData = generalData;
            ContinuousConfiguration = continuousConfiguration;
            MotionConfiguration = motionConfiguration;
            Status = status;
            CameraStorageData = cameraStorageData;
            NumberOfSdCardSlotsOnDevice = numberOfSdCardSlotsOnDevice;
            // Only the reference is kept. This class never reads, rewinds or disposes the stream,
            // so whoever creates the object stays responsible for it.
            SnapshotStream = snapshotStream;
            NvrAddress = nvrAddress;
            TunnelInfo = tunnelInfo;
        }

        public Camera Camera { get; }
        /// <summary>
        /// No range check, so zero or a negative count is stored unchanged.
        /// </summary>
        public int NumberOfSdCardSlotsOnDevice { get; }
        public CameraGeneralData GeneralData { get; }
        public CameraRecordConfiguration ContinuousConfiguration { get; }
        public CameraRecordConfiguration MotionConfiguration { get; }
        public ConfigurationStatus Status { get; }
        public CameraStorageData CameraStorageData { get; }
        public Stream SnapshotStream { get; }
        public string NvrAddress { get; }
        public TunnelInfo TunnelInfo { get; }
    }
}
