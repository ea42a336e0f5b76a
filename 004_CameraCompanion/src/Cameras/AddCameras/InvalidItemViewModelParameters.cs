/*
 * Holds the checked inputs for an invalid add-camera item. The constructor rejects a blank
 * address, a port of zero or less, and any status other than invalid firmware, not supported or no
 * local storage. The camera info and internet camera info are stored without a null check.
 */
using Axis.Core.Contracts;
using CameraCompanion.Cameras.AddCameras.OtherSites;

namespace CameraCompanion.Cameras.AddCameras
{
  internal class InvalidItemViewModelParameters
  {
    public InvalidItemViewModelParameters(string address, int port, AddCameraInfo cameraInfo, CameraItemStatus status, InternetCameraInfo internetCameraInfo, bool isManuallyAdded = false)
    {
      Parameter.RequiresNotNullOrWhiteSpace(address, nameof (address));
      Parameter.Requires(port > 0, "port must be greater than 0 but was {0}", (object) port);
      // Allows only the three statuses that InvalidItemViewModel's title and tooltip handle; any
      // other status fails here, before a view model exists.
      Parameter.Requires(status == CameraItemStatus.InvalidFirmware || status == CameraItemStatus.NotSupported || status == CameraItemStatus.NoLocalStorage, "status was " + (object) status);
      this.Address = address;
      this.Port = port;
      this.Status = status;
      this.InternetCameraInfo = internetCameraInfo;
      this.CameraInfo = cameraInfo;
      this.IsManuallyAdded = isManuallyAdded;
    }

    public string Address { get; }

    public AddCameraInfo CameraInfo { get; }

    public int Port { get; }

    public CameraItemStatus Status { get; }

    public InternetCameraInfo InternetCameraInfo { get; }

    public bool IsManuallyAdded { get; }
  }
}
