/*
 * Carries the include and exclude areas of a motion detection setup as sequences of floating-point
 * points. The constructor checks both with Parameter.RequiresNotNull and stores them as given, so
 * empty sequences are accepted.
 */
using System.Collections.Generic;
using System.Drawing;
using Axis.Core.Contracts;
using CameraCompanion.Configuration;

namespace CameraCompanion.Recordings.MotionDetection.Vmd2
{

    public class Vmd2Configuration: IVmdConfiguration
    {
        public Vmd2Configuration(IEnumerable<PointF> includeArea, IEnumerable<PointF> excludeArea)
        {
            Parameter.RequiresNotNull(includeArea, nameof(includeArea));
            Parameter.RequiresNotNull(excludeArea, nameof(excludeArea));

            IncludeArea = includeArea;
            ExcludeArea = excludeArea;
        }

        public IEnumerable<PointF> IncludeArea { get; }
        public IEnumerable<PointF> ExcludeArea { get; }
    }
}
