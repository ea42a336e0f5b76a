using System.Linq;
using System.Net;
using System.Reflection;
using Axis.Vapix;
using CameraCompanion.ApplicationStartup.Services;
using CameraCompanion.ApplicationStartup.Services.Private;
using CameraCompanion.ApplicationStartup.Services.Private.AutoStartPlugins;
using CameraCompanion.Properties;
using CameraCompanion.SecurityMode;
using CameraCompanion.SecurityMode.Private;
using Xunit;

namespace ObbeVia.Tests
{
    public partial class StartTests
    {
        /// <summary>
        /// Every string the designer names is found in the embedded Resources.resx, in the
        /// language-neutral English the program starts with.
        /// </summary>
        [Fact]
        public void EveryDesignerStringIsEmbedded()
        {
            var missing = typeof(Resources).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => p.PropertyType == typeof(string) && p.GetValue(null) == null)
                .Select(p => p.Name)
                .ToList();

            Assert.Empty(missing);
            Assert.Equal("Product version number: {0}", Resources.About_ProductVersionNumber);
        }

        /// <summary>
        /// The start runs the process-wide network plugins through the plugin runner: devices get
        /// digest authentication only, many connections, no Expect: 100-continue, and the program's
        /// certificate check; the stop disposes them again.
        /// </summary>
        [Fact]
        public void PluginRunnerStartsTheNetworkSetupPlugins()
        {
            var certificates = new HttpsCertificateValidationService(new TrustedDeviceCertificateCache(), new TrustedGatewayCertificateCache());
            IAutoStartedPlugin[] plugins =
            {
                new DigestRequirementEnabler(), new ServicePointConfigurator(certificates), new UnsafeHeaderEnabler(new UnsafeHeaderService()),
            };

            using (var runner = new AutoStartedPluginRunner(plugins))
            {
                runner.Start();
            }

            Assert.True(SecurityConfiguration.RequireDigestAuthentication);
            Assert.Equal(100, ServicePointManager.DefaultConnectionLimit);
            Assert.False(ServicePointManager.Expect100Continue);
            Assert.Equal(certificates, ServicePointManager.ServerCertificateValidationCallback.Target);
        }
    }
}
