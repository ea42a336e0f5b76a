/*
 * Pairs a non-null sequence of device names with the heading from the ErrorDialog_ObbeViaRecorders
 * resource string.
 */
using System.Collections.Generic;
using Axis.Core.Contracts;

namespace CameraCompanion.Common.UI.Progress.Private
{
    internal class NvrGroupViewModel : IDeviceGroupViewModel
    {
        public NvrGroupViewModel(IEnumerable<string> devices)
        {
            Parameter.RequiresNotNull(devices);
            this.Devices = devices;
        }

        public string GroupName => Properties.Resources.ErrorDialog_ObbeViaRecorders;

        public IEnumerable<string> Devices { get; }
    }
}
