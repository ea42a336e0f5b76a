/*
 * Starts each plugin of an injected sequence and later disposes each one, wrapping both passes in
 * log lines.
 */
using System.Collections.Generic;
using Axis.Core.Logging;

namespace CameraCompanion.ApplicationStartup.Services.Private
{
  internal class AutoStartedPluginRunner : IAutoStartedPluginRunner
  {
    private readonly IEnumerable<IAutoStartedPlugin> autoStartedPlugins;

    public AutoStartedPluginRunner(IEnumerable<IAutoStartedPlugin> autoStartedPlugins)
    {
      this.autoStartedPlugins = autoStartedPlugins;
    }

    public void Start()
    {
      Log.Info("Starting plugins");
      // Plugins start in sequence order; if one throws, the loop stops, later plugins stay
      // unstarted and the closing log line is not written.
      foreach (var autoStartedPlugin in autoStartedPlugins)
      {
        autoStartedPlugin.Start();
      }
      Log.Info("Plugins started");
    }

    public void Dispose()
    {
      Log.Info("Disposing plugins");
      // Disposal runs in the same order as startup, not reversed.
      foreach (var autoStartedPlugin in autoStartedPlugins)
      {
        autoStartedPlugin.Dispose();
      }
      Log.Info("Disposed plugins");
    }
  }
}
