/*
 * Holds the minimum version of the Vmd2 motion detection application as a read-only string, "1.10"
 * by default.
 */
using CameraCompanion.Recordings.MotionDetection.Private.Vmd2;
using System;
using Common.Settings;

namespace CameraCompanion.Settings
{
    internal class MinAcapVmd2 : ApplicationReadOnlySetting<string>, IMinAcapVmd2Setting
    {
        public MinAcapVmd2() : base("1.10")
        {

        }

        /// <summary>
        /// Parsed on every read; Version compares each part as a number, so "1.10" ranks above
        /// "1.9".
        /// </summary>
        public Version MinVersion => Version.Parse(Value);
    }
}
