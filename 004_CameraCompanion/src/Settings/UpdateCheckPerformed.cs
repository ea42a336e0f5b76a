/*
 * Application setting that stores a DateTime, starts at DateTime.MinValue, and is exposed through
 * IUpdateCheckPerformedSetting.
 */
using System;
using Common.Settings;
using CameraCompanion.ApplicationWindow.Menu.ProductUpdates;

namespace CameraCompanion.Settings
{
    internal class UpdateCheckPerformed : ApplicationSetting<DateTime>, IUpdateCheckPerformedSetting
    {
        public UpdateCheckPerformed()
            : base(DateTime.MinValue)
        {
        }
    }
}
