/*
 * Plugs the notifier's per-architecture install info into the shared AcapInfoBuilder by overriding
 * its BuildAcapInfo hook; the base builder receives the param client wrapper.
 */
using CameraCompanion.Devices.Applications;
using CameraCompanion.Devices.Chipset;
using CameraCompanion.Wrappers.Vapix.Param;

namespace CameraCompanion.LiveView.DoorStation.NotificationApplication.Private
{
    internal class NotificationAcapInfoBuilder : AcapInfoBuilder, INotificationAcapInfoBuilder
    {
        public NotificationAcapInfoBuilder(IParamClientWrapper paramClientWrapper)
            : base(paramClientWrapper)
        { }

        /// <summary>
        /// Delegates entirely to NotificationAcapInstallInfo.Create, so unsupported architectures
        /// yield UnknownAcapInstallInfo.
        /// </summary>
        protected override AcapInstallInfo BuildAcapInfo(Architecture architecture)
        {
            return NotificationAcapInstallInfo.Create(architecture);
        }
    }
}
