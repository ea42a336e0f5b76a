/*
 * Maps a camera chipset architecture to the install info for the matching agent package. The param
 * client wrapper goes only to the base builder, while the environment setting is passed to every
 * architecture-specific type.
 */
using CameraCompanion.Devices.Applications.Private;
using CameraCompanion.Wrappers.Vapix.Param;
using CameraCompanion.Settings;

namespace CameraCompanion.Devices.Applications.NorraRiaAgent
{
    internal class AgentAcapInfoBuilder : AcapInfoBuilder, IAgentAcapInfoBuilder
    {
        /// <summary>
        /// Not read here, only handed to each architecture-specific install info, which reads its
        /// Value in its own constructor.
        /// </summary>
        private readonly INorraRiaEnvironmentSetting norraRiaEnvironmentSetting;

        public AgentAcapInfoBuilder(IParamClientWrapper paramClientWrapper,
            INorraRiaEnvironmentSetting norraRiaEnvironmentSetting) : base(paramClientWrapper)
        {
            this.norraRiaEnvironmentSetting = norraRiaEnvironmentSetting;
        }

        /// <summary>
        /// ArmV6, ArmV7, ArmV7Hf and Mips each get a dedicated agent type; any other architecture
        /// value falls back to UnknownAcapInstallInfo, which does not use the environment setting.
        /// </summary>
        protected override AcapInstallInfo BuildAcapInfo(Chipset.Architecture architecture)
        {
            switch (architecture)
            {
                case Chipset.Architecture.ArmV6:
                    return new AgentArmV6AcapInstallInfo(norraRiaEnvironmentSetting);
                case Chipset.Architecture.ArmV7:
                    return new AgentArmV7AcapInstallInfo(norraRiaEnvironmentSetting);
                case Chipset.Architecture.ArmV7Hf:
                    return new AgentArmV7HfAcapInstallInfo(norraRiaEnvironmentSetting);
                case Chipset.Architecture.Mips:
                    return new AgentMipsisaAcapInstallInfo(norraRiaEnvironmentSetting);
                default:
                    return new UnknownAcapInstallInfo();
            }
        }
    }
}
