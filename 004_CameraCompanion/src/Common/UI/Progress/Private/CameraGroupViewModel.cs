/*
 * Pairs a non-null sequence of device names with the cameras group heading from the resource
 * strings.
 */
using System.Collections.Generic;
using Axis.Core.Contracts;

namespace CameraCompanion.Common.UI.Progress.Private
{
    internal class CameraGroupViewModel : IDeviceGroupViewModel
    {
        public CameraGroupViewModel(IEnumerable<string> devices)
        {
            Parameter.RequiresNotNull(devices);
            this.Devices = devices;
        }

        public string GroupName => Properties.Resources.ErrorDialog_Cameras;

        public IEnumerable<string> Devices { get; }
    }
}
