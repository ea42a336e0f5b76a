/*
 * Lists device serial numbers, checks whether a serial number belongs to the site, and maps serial
 * numbers to device names.
 */
using System.Collections.Generic;
using CameraCompanion.Sites.Private;
using Axis.UI.WPF.Threading;

namespace CameraCompanion.Devices
{
    public interface IDeviceService
    {
        IEnumerable<string> GetSerialNumbers();

        bool IsInSite(string serialNumber);

        IEnumerable<string> GetNamesForDevices(IEnumerable<string> serialNumbers);
    }
}
