/*
 * Reports whether a device status is configurable; its constructor is internal, so outside code
 * only reads it.
 */
namespace CameraCompanion.Devices.Status
{
    public class StatusNotification
    {
        internal StatusNotification(bool isConfigurable)
        {
            IsConfigurable = isConfigurable;
        }

        public bool IsConfigurable { get; }
    }
}
