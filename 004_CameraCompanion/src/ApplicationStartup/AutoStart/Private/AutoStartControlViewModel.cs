/*
 * Exposes the start-in-full-screen setting to the view and keeps the Windows startup entry in step
 * with it. Reads go straight to the setting. A changed value is saved and then triggers either the
 * add or the remove path of the startup service.
 */
using System.Runtime.CompilerServices;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.Sites.Access.Password;
using Common.Settings;

namespace CameraCompanion.ApplicationStartup.AutoStart.Private
{
    internal class AutoStartControlViewModel : ViewModelBase
    {
        private readonly IStartInFullScreenSetting startInFullScreenSetting;
        private readonly IPasswordService passwordService;
        private readonly IWindowsStartupService windowsStartupService;

        public AutoStartControlViewModel(IStartInFullScreenSetting startInFullScreenSetting, IPasswordService passwordService, IWindowsStartupService windowsStartupService)
        {
            this.startInFullScreenSetting = startInFullScreenSetting;
            this.passwordService = passwordService;
            this.windowsStartupService = windowsStartupService;
        }

        public bool StartInFullScreen
        {
            get { return startInFullScreenSetting.Value; }
            set
            {
                // The guard means assigning the current value again does nothing: no log, no
                // password call and no registry write.
                if (startInFullScreenSetting.Value != value)
                {
                    Log.Info("ControlEvent - Auto start full screen changed to {0}", value);
                    startInFullScreenSetting.Value = value;
                    if (value)
                    {
                        // Before the startup entry is added, the current password is stored again
                        // with the second argument set to true.
                        passwordService.SetPassword(passwordService.Password, true);
                        windowsStartupService.AddApplicationToWindowsStartup();
                    }
                    else
                    {
                        // Turning the option off only removes the startup entry; the password is
                        // not touched on this path.
                        windowsStartupService.RemoveApplicationFromWindowsStartup();
                    }
                }
            }
        }
    }
}
