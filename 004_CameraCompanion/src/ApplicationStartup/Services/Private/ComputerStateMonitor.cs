/*
 * Logs machine details once at start, then logs changes in power mode, session, clock, display,
 * input language, render tier and screen saver state until disposed. Start writes a snapshot of
 * OS, runtime, screen and render-tier data, attaches handlers to WPF and Microsoft.Win32 system
 * events, and arms a one-shot timer. The timer callback reads the screen saver state through the
 * native SystemParametersInfo call, compares it with the last value kept in a static field, and
 * re-arms itself. Dispose detaches the same handlers and disposes the timer. The timer and its
 * state are static, so every instance shares them.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Microsoft.Win32;
using Screen = System.Windows.Forms.Screen;
using Timer = System.Threading.Timer;

namespace CameraCompanion.ApplicationStartup.Services.Private
{
  [SingleInstance]
  internal class ComputerStateMonitor : IAutoStartedPlugin
  {
    /// <summary>
    /// Built without a due time, so it does not fire until Start calls Change; being static, it is
    /// created when the class is first used.
    /// </summary>
    private static readonly Timer ScreenSaverPoller = new Timer(ScreensaverStateCheck);
    /// <summary>
    /// Delay in milliseconds before each poll; because each poll is scheduled only after the
    /// previous one finishes, checks are at least one second apart.
    /// </summary>
    private const int PollerInterval = 1000;
    /// <summary>
    /// Last reported state; since it starts at false, nothing is logged until the screen saver is
    /// first seen running.
    /// </summary>
    private static bool oldIsScreensaverActive;

    public void Start()
    {
      Log.Info("Starting monitoring computer states");
      LogComputerInfo();
      RenderCapability.TierChanged += TierChanged;
      SystemEvents.PowerModeChanged += PowerModeChanged;
      SystemEvents.SessionSwitch += SessionSwitch;
      SystemEvents.SessionEnding += SessionEnding;
      SystemEvents.SessionEnded += SessionEnded;
      SystemEvents.TimeChanged += TimeChanged;
      SystemEvents.DisplaySettingsChanging += DisplaySettingsChanging;
      SystemEvents.DisplaySettingsChanged += DisplaySettingsChanged;
      InputLanguageManager.Current.InputLanguageChanging += InputLanguageChanging;
      InputLanguageManager.Current.InputLanguageChanged += InputLanguageChanged;
      // Fires once after PollerInterval with no period; ScreensaverStateCheck re-arms it, so a
      // slow check never overlaps the next one.
      ScreenSaverPoller.Change(PollerInterval, Timeout.Infinite);
      Log.Info("Started monitoring computer states");
    }

    public void Dispose()
    {
      Log.Info("Stopping monitoring computer states");
      // Removal matches because the method groups give delegates equal to those added in Start;
      // TierChanged is an instance method, so Dispose must be called on the same instance that
      // called Start.
      RenderCapability.TierChanged -= TierChanged;
      SystemEvents.PowerModeChanged -= PowerModeChanged;
      SystemEvents.SessionSwitch -= SessionSwitch;
      SystemEvents.SessionEnding -= SessionEnding;
      SystemEvents.SessionEnded -= SessionEnded;
      SystemEvents.TimeChanged -= TimeChanged;
      SystemEvents.DisplaySettingsChanging -= DisplaySettingsChanging;
      SystemEvents.DisplaySettingsChanged -= DisplaySettingsChanged;
      InputLanguageManager.Current.InputLanguageChanging -= InputLanguageChanging;
      InputLanguageManager.Current.InputLanguageChanged -= InputLanguageChanged;
      ScreenSaverPoller.Dispose();
      Log.Info("Stopped monitoring computer states");
    }

    private static void LogComputerInfo()
    {
      Log.Info("OS version is: " + Environment.OSVersion.VersionString);
      Log.Info(".NET version is: " + Environment.Version);
      Log.Info("Is 64-bit operating system: {0}", Environment.Is64BitOperatingSystem);
      Log.Info("Processor count: {0}", Environment.ProcessorCount);
      Log.Info("Primary screen display settings are {0}x{1}",
        SystemParameters.PrimaryScreenWidth, SystemParameters.PrimaryScreenHeight);
      Log.Info("Virtual screen display settings are {0}x{1}",
        SystemParameters.VirtualScreenWidth, SystemParameters.VirtualScreenHeight);
      Log.Info("Number of screens: {0}", Screen.AllScreens.Length);
      Log.Info("Machine name: {0}", Environment.MachineName);
      Log.Info("Current user: {0}", Environment.UserName);
      Log.Info("Current domain user: {0}", Environment.UserDomainName);
      // A null tier means it could not be read; tiers 0 and 1 are logged as warnings and any
      // higher tier as info.
      int? renderCapabilityTier = new RenderTierHelper().GetRenderCapabilityTier();
      if (!renderCapabilityTier.HasValue)
      {
        Log.Warn("Unable to read RenderCapability.Tier");
      }
      else if (renderCapabilityTier.Value == 0)
      {
        Log.Warn("RenderCapability.Tier == " + renderCapabilityTier + "Graphics hardware acceleration is not supported.");
      }
      else if (renderCapabilityTier.Value == 1)
      {
        Log.Warn("RenderCapability.Tier == " + renderCapabilityTier);
      }
      else
      {
        Log.Info("RenderCapability.Tier == " + renderCapabilityTier);
      }
      Log.Info("Maximum hardware texture size {0}", RenderCapability.MaxHardwareTextureSize);
    }

    private static void SessionEnded(object sender, SessionEndedEventArgs e)
    {
      Log.Info("Session ended reason: " + e.Reason);
    }

    private static void SessionEnding(object sender, SessionEndingEventArgs e)
    {
      Log.Info("Session ending reason: " + e.Reason);
    }

    private static void DisplaySettingsChanging(object sender, EventArgs e)
    {
      Log.Info("Display settings is changing, current Primary {0}x{1}",
        SystemParameters.PrimaryScreenWidth, SystemParameters.PrimaryScreenHeight);
      Log.Info("Display settings is changing, Virtual screen display settings are {0}x{1}",
        SystemParameters.VirtualScreenWidth, SystemParameters.VirtualScreenHeight);
      Log.Info("Display settings is changing, screen count: {0}", Screen.AllScreens.Length);
    }

    private static void DisplaySettingsChanged(object sender, EventArgs e)
    {
      Log.Info("Display settings has changed, current Primary {0}x{1}",
        SystemParameters.PrimaryScreenWidth, SystemParameters.PrimaryScreenHeight);
      Log.Info("Display settings has changed, Virtual screen display settings are {0}x{1}",
        SystemParameters.VirtualScreenWidth, SystemParameters.VirtualScreenHeight);
      Log.Info("Display settings has changed, screen count: {0}", Screen.AllScreens.Length);
    }

    private static void TimeChanged(object sender, EventArgs e)
    {
      Log.Info("Time has changed to local: {0}, UTC: {1}", DateTime.Now, DateTime.UtcNow);
    }

    private static void SessionSwitch(object sender, SessionSwitchEventArgs e)
    {
      Log.Info("Session switched reason: " + e.Reason);
    }

    private static void PowerModeChanged(object sender, PowerModeChangedEventArgs e)
    {
      Log.Info("Power mode changed to mode: " + e.Mode);
    }

    private static void InputLanguageChanging(object sender, InputLanguageEventArgs e)
    {
      Log.Info("Input language changing {0} => {1}", e.PreviousLanguage, e.NewLanguage);
    }

    private static void InputLanguageChanged(object sender, InputLanguageEventArgs e)
    {
      Log.Info("Input language changed {0} => {1}", e.PreviousLanguage, e.NewLanguage);
    }

    private void TierChanged(object sender, EventArgs e)
    {
      // RenderCapability.Tier keeps the tier in its high-order word, so shifting right by 16 gives
      // the plain number, e.g. 0x00020000 becomes 2; the hash code tells apart entries from
      // different instances.
      Log.Info("{0} Tier Changed - {1}.", GetHashCode(), RenderCapability.Tier >> 16);
    }

    private static void ScreensaverStateCheck(object dummy)
    {
      bool isScreensaverActive = IsScreensaverActive();
      // Only transitions are logged: polls reading false, true, true, false produce two lines.
      if (isScreensaverActive != oldIsScreensaverActive)
      {
        Log.Info("Screen saver changed state: " + isScreensaverActive);
        oldIsScreensaverActive = isScreensaverActive;
      }
      // Re-arming at the end keeps polling going until Dispose.
      ScreenSaverPoller.Change(PollerInterval, Timeout.Infinite);
    }

    private static bool IsScreensaverActive()
    {
      var screensaverActive = 0;
      try
      {
        // A zero return means the call failed and falls through to false instead of throwing;
        // otherwise the call has written the running flag into screensaverActive.
        if (NativeMethods.SystemParametersInfo(NativeMethods.SPI_GETSCREENSAVERRUNNING, 0, ref screensaverActive, 0)
            != 0)
        {
          return screensaverActive != 0;
        }
      }
      catch (DllNotFoundException dllNotFoundException)
      {
        Log.Error("Could not poll screen saver: {0}", dllNotFoundException);
      }
      catch (Win32Exception win32Exception)
      {
        Log.Error("Could not poll screen saver: {0}", win32Exception);
      }
      // Reached after a failed call or one of the two caught exceptions, so such errors read as no
      // screen saver running; other exception types are not caught here.
      return false;
    }
  }
}
