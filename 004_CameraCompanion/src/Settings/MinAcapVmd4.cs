/*
 * Holds the minimum version of the Vmd4 motion detection application as a read-only string, "2.12"
 * by default.
 */
using CameraCompanion.Recordings.MotionDetection.Private.Vmd4;
using System;
using Common.Settings;

namespace CameraCompanion.Settings
{
    internal class MinAcapVmd4 : ApplicationReadOnlySetting<string>, IMinAcapVmd4Setting
    {
        public MinAcapVmd4() : base("2.12")
        {

        }

        /// <summary>
        /// Parsed on every read; Version compares each part as a number, so "2.12" ranks above
        /// "2.2".
        /// </summary>
        public Version MinVersion => Version.Parse(Value);
    }
}
