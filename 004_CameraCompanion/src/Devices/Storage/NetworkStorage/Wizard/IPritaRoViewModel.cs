using CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.Discovery;
using Common.OS;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Wizard
{
    /// <summary>
    /// The members of PritaRoViewModel that its callers use.
    /// </summary>
    internal interface IPritaRoViewModel
    {
        uint Port { get; }
    }
}
