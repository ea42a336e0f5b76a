using System.Collections.Generic;
using System.Drawing;
using Axis.Core.Contracts;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd2
{
  /// <summary>
  /// Encapsulates a VMD2 configuration.
  /// </summary>
  internal class Vmd2Configuration : IVmdConfiguration
  {
    /// <summary>
    /// Constructs a <see cref="Vmd2Configuration"/>.
    /// </summary>
    /// <param name="includeArea">The detection area for VMD2.</param>
    /// <param name="excludeArea">The exclude area for VMD2.</param>
    public Vmd2Configuration(IEnumerable<PointF> includeArea, IEnumerable<PointF> excludeArea)
    {
      // Both areas are required even when empty; the sequences are stored as given, not copied, so
      // later changes by the caller show through these properties.
      Parameter.RequiresNotNull(includeArea);
      Parameter.RequiresNotNull(excludeArea);

      IncludeArea = includeArea;
      ExcludeArea = excludeArea;
    }

    /// <summary>
    /// Gets the include area.
    /// </summary>
    public IEnumerable<PointF> IncludeArea { get; private set; }

    /// <summary>
    /// Gets the exclude area.
    /// </summary>
    public IEnumerable<PointF> ExcludeArea { get; private set; }
  }
}
