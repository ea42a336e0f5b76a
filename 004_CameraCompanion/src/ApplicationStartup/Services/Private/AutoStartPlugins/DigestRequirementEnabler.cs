/*
 * Auto-started single-instance plugin whose Start logs and switches on the static
 * digest-authentication requirement; Dispose releases nothing.
 */
using System;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.Vapix;

namespace CameraCompanion.ApplicationStartup.Services.Private.AutoStartPlugins
{
    [SingleInstance]
    internal class DigestRequirementEnabler : IAutoStartedPlugin, IDisposable
    {
        public void Start()
        {
            Log.Info("Requiring digest authentication");
            // Static property, so the setting is not tied to this instance.
            SecurityConfiguration.RequireDigestAuthentication = true;
        }

        public void Dispose()
        {
        }
    }
}
