/*
 * A readable string setting that also exposes a minimum Version.
 */
using Common.Settings;
using System;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd2
{
    internal interface IMinAcapVmd2Setting : IReadSetting<string>, ISetting
    {
        Version MinVersion { get; }
    }
}
