/*
 * Picks the notifier package file to install for a device's chip architecture. Create is the only
 * way to build an instance, since the constructor is private. Three architectures each map to
 * their own package constant, and any other architecture yields UnknownAcapInstallInfo, so callers
 * receive the AcapInstallInfo base type and must handle that case.
 */
using CameraCompanion.Devices.Applications;
using CameraCompanion.Devices.Applications.Private;
using CameraCompanion.Devices.Chipset;

namespace CameraCompanion.LiveView.DoorStation.NotificationApplication.Private
{
    internal class NotificationAcapInstallInfo : AcapInstallInfo
    {
        private const string MipsAcapFileName = "AXIS_Door_Station_Notifier_1_1-1_mipsisa32r2el.eap";
        private const string ArmV6AcapFileName = "AXIS_Door_Station_Notifier_1_1-1_armv6.eap";
        private const string ArmV7HfAcapFileName = "AXIS_Door_Station_Notifier_1_1-1_armv7hf.eap";

        private NotificationAcapInstallInfo(Architecture architecture, string fileName)
        : base(true)
        {
            Architecture = architecture;
            FileName = fileName;

        }

        internal Architecture Architecture { get; }
        internal override string FileName { get; }

        /// <summary>
        /// For example, Architecture.ArmV6 returns an instance whose FileName is the armv6 package;
        /// an architecture absent from the switch falls through to the unknown info.
        /// </summary>
        public static AcapInstallInfo Create(Architecture architecture)
        {
            switch (architecture)
            {
                case Architecture.ArmV7Hf:
                    return new NotificationAcapInstallInfo(architecture, ArmV7HfAcapFileName);
                case Architecture.ArmV6:
                    return new NotificationAcapInstallInfo(architecture, ArmV6AcapFileName);
                case Architecture.Mips:
                    return new NotificationAcapInstallInfo(architecture, MipsAcapFileName);
            }
            return new UnknownAcapInstallInfo();
        }
    }
}
