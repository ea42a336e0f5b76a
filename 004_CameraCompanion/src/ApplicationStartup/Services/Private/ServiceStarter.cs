/*
 * Starts every auto-started plugin passed to the constructor, one after another, with log messages
 * before and after.
 */
using System.Collections.Generic;
using Axis.Core.Logging;

namespace CameraCompanion.ApplicationStartup.Services.Private
{
    internal class ServiceStarter : IServiceStarter
    {
        private readonly IEnumerable<IAutoStartedPlugin> autoStartedPlugins;

        public ServiceStarter(IEnumerable<IAutoStartedPlugin> autoStartedPlugins)
        {
            this.autoStartedPlugins = autoStartedPlugins;
        }

        public void StartServices()
        {
            Log.Info("Starting services");

            // Plugins start in the order the enumerable yields them; if one Start call throws, the
            // rest are not started and the closing log line is skipped.
            foreach (IAutoStartedPlugin plugin in autoStartedPlugins)
            {
                plugin.Start();
            }

            Log.Info("Services started");
        }
    }
}
