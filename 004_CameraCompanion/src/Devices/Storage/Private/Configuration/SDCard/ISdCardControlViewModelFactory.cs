using CameraCompanion.Cameras;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System;

namespace CameraCompanion.Devices.Storage.Private.Configuration.SDCard
{
    /// <summary>
    /// The members of SdCardControlViewModelFactory that its callers use.
    /// </summary>
    internal interface ISdCardControlViewModelFactory
    {
        ISDCardControlViewModel Create(string serialNumber, StorageConfiguration storageConfiguration, IEnumerable<Camera> associatedCameras, ICommand troubleshootingCommand, int numberOfSdCards);
    }
}
