/*
 * Supplies the armv7 agent package file name, fixed at construction from the environment setting,
 * so later setting changes do not affect an existing instance.
 */
using System;
using CameraCompanion.Settings;

namespace CameraCompanion.Devices.Applications.NorraRiaAgent
{
    internal class AgentArmV7AcapInstallInfo : AcapInstallInfo
    {
        private const string ProdFileName = "NorraRia_Deployment_Agent_0_0-1499_armv7.eap";
        private const string DevFileNameFormat = "AxisDeploymentAgent_{0}_armv7.eap";

        private readonly string fileName;

        public AgentArmV7AcapInstallInfo(INorraRiaEnvironmentSetting norraRiaEnvironmentSetting) : base(true)
        {
            string currentEnvironment = norraRiaEnvironmentSetting.Value;
            // The "prod" comparison ignores case; any other value becomes the upper-cased suffix,
            // so "test" yields AxisDeploymentAgent_TEST_armv7.eap. Value must be non-null.
            fileName = currentEnvironment.Equals("prod", StringComparison.OrdinalIgnoreCase) ? ProdFileName : DevFileNameFormat.FormatInvariant(currentEnvironment.ToUpperInvariant());
        }

        internal override string FileName
        {
            get { return fileName; }
        }
    }
}
