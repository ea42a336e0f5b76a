/*
 * Carries the address, port, serial number and internet camera info for a camera in the add flow.
 * It also carries two callbacks: one adds a normal camera item and the other adds an invalid item,
 * and each returns a bool. The address must not be blank, the port must be positive, and both
 * callbacks must be non-null. The serial number and internet camera info are stored without
 * checks.
 */
using Axis.Core.Contracts;
using CameraCompanion.Cameras.AddCameras.OtherSites;
using System;

namespace CameraCompanion.Cameras.AddCameras
{
  internal class PasswordItemViewModelParameters
  {
    public PasswordItemViewModelParameters(
      string address,
      int port,
      string serialNumber,
      Func<CameraItemViewModelParameters, bool> appendCameraItem,
      Func<InvalidItemViewModelParameters, bool> appendInvalidItem,
      InternetCameraInfo internetCameraInfo,
      bool isManuallyAdded = false)
    {
      Parameter.RequiresNotNullOrWhiteSpace(address);
      Parameter.Requires(port > 0, "port must be greater than 0 but was {0}", (object) port);
      Parameter.RequiresNotNull(appendCameraItem);
      Parameter.RequiresNotNull(appendInvalidItem);
      this.Address = address;
      this.Port = port;
      this.SerialNumber = serialNumber;
      this.AppendCameraItem = appendCameraItem;
      this.AppendInvalidItem = appendInvalidItem;
      this.InternetCameraInfo = internetCameraInfo;
      this.IsManuallyAdded = isManuallyAdded;
    }

    public string Address { get; }

    public int Port { get; }

    public string SerialNumber { get; }

    /// <summary>
    /// Takes the parameters for a normal camera item; it is required non-null in the constructor.
    /// </summary>
    public Func<CameraItemViewModelParameters, bool> AppendCameraItem { get; }

    /// <summary>
    /// Takes InvalidItemViewModelParameters, which have their own checks on address, port and
    /// status.
    /// </summary>
    public Func<InvalidItemViewModelParameters, bool> AppendInvalidItem { get; }

    public InternetCameraInfo InternetCameraInfo { get; }

    public bool IsManuallyAdded { get; }
  }
}
