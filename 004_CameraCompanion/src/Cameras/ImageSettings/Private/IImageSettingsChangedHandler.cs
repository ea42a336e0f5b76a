/*
 * Handles changed image settings. It is told whether video must reload and given an action that
 * reverts the change.
 */
using System;
using System.Collections.Specialized;
using System.Threading.Tasks;

namespace CameraCompanion.Cameras.ImageSettings.Private
{
    internal interface IImageSettingsChangedHandler
    {
        Task HandleImageSettingsChangedAsync(NameValueCollection imageSettings, bool settingsRequireVideoReload, Action revertImageSettingsAction);
    }
}
