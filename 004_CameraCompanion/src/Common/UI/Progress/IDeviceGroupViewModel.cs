/*
 * Declares a named group holding a sequence of device strings.
 */
using System.Collections.Generic;

namespace CameraCompanion.Common.UI.Progress
{
    public interface IDeviceGroupViewModel
    {
        string GroupName { get; }

        IEnumerable<string> Devices { get; }
    }
}
