/*
 * Holds VMD Lite detection and exclude areas plus filter settings, with all storage and behaviour
 * coming from Vmd4CompatibleConfiguration.
 */
using System.Collections.Generic;
using System.Windows;
using Axis.Vapix.Vmd;

namespace CameraCompanion.Recordings.MotionDetection.Private.VmdLite
{
    internal class VmdLiteConfiguration : Vmd4CompatibleConfiguration
    {
        /// <summary>
        /// Omitting videoSourceIndex passes 0 to the base constructor.
        /// </summary>
        public VmdLiteConfiguration(IEnumerable<Point> detectionArea, IEnumerable<IEnumerable<Point>> excludeAreas, int shortLivedObjectsTime, int smallObjectsHeight, int smallObjectsWidth, bool shortLivedObjectsFilterEnabled, bool smallObjectsFilterEnabled, int videoSourceIndex = 0) 
            : base(detectionArea, excludeAreas, shortLivedObjectsTime, smallObjectsHeight, smallObjectsWidth, shortLivedObjectsFilterEnabled, smallObjectsFilterEnabled, videoSourceIndex)
        {
        }
    }
}
