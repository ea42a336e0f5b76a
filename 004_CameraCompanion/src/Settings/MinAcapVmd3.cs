/*
 * Holds the minimum version of the Vmd3 motion detection application as a read-only string, "2.11"
 * by default.
 */
using CameraCompanion.Recordings.MotionDetection.Private.Vmd3;
using System;
using Common.Settings;

namespace CameraCompanion.Settings
{
    internal class MinAcapVmd3 : ApplicationReadOnlySetting<string>, IMinAcapVmd3Setting
    {
        public MinAcapVmd3() : base("2.11")
        {

        }

        /// <summary>
        /// Parsed on every read; Version compares each part as a number, so "2.11" ranks above
        /// "2.9".
        /// </summary>
        public Version MinVersion => Version.Parse(Value);
    }
}
