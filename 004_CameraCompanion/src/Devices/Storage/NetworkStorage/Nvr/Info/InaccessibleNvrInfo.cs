/*
 * Describes a recorder by its address alone, with no model, firmware or device data.
 */
namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info
{
    public class InaccessibleNvrInfo : NvrInfoBase
    {
        public InaccessibleNvrInfo(string address) : base(address)
        {
        }
    }
}
