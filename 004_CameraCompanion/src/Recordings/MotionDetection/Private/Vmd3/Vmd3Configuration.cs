using System.Collections.Generic;
using System.Drawing;
using Axis.Core.Contracts;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd3
{
  /// <summary>
  /// Encapsulates a VMD3 configuration.
  /// </summary>
  internal class Vmd3Configuration : IVmdConfiguration
  {
    /// <summary>
    /// Constructs a <see cref="Vmd3Configuration"/>.
    /// </summary>
    /// <param name="detectionArea">The detection area for VMD3.</param>
    /// <param name="excludeAreas">The exclude areas.</param>
    /// <param name="objectDuration">The minimum time (in milliseconds) the objects must be present in the picture to be able to potentially start
    /// an alarm.</param>
    /// <param name="objectWidth">The width (in percent of the image width) an object may have in order to be considered.</param>
    /// <param name="objectHeight">The height (in percent of the image height) an object may have in order to be considered.</param>
    /// <param name="traveledDistance">The speed at which an object has traveled a certain percentage of its own length:
    /// <list type="table">
    /// <item>
    /// <term>1</term>
    /// <description>One minute (60 seconds).</description>
    /// </item>
    /// <item>
    /// <term>2</term>
    /// <description>One minute and 30 seconds (90 seconds).</description>
    /// </item>
    /// <item>
    /// <term>3</term>
    /// <description>Two minutes (120 seconds).</description>
    /// </item>
    /// <item>
    /// <term>4</term>
    /// <description>Four minutes (240 seconds).</description>
    /// </item>
    /// </list>
    /// </param>
    /// <param name="visualConfirmation">If <see langword="true"/>, visual confirmation will be used.
    /// </param>
    public Vmd3Configuration(IEnumerable<PointF> detectionArea, IEnumerable<IEnumerable<PointF>> excludeAreas, int objectDuration, int objectWidth, int objectHeight, int traveledDistance, bool visualConfirmation)
    {
      // The areas are stored as given; the numeric settings are not range-checked here.
      Parameter.RequiresNotNull(detectionArea);
      Parameter.RequiresNotNull(excludeAreas);

      DetectionArea = detectionArea;
      ExcludeAreas = excludeAreas;
      ObjectDuration = objectDuration;
      ObjectWidth = objectWidth;
      ObjectHeight = objectHeight;
      TraveledDistance = traveledDistance;
      VisualConfirmation = visualConfirmation;
    }

    /// <summary>
    /// Gets the detection area.
    /// </summary>
    public IEnumerable<PointF> DetectionArea { get; private set; }

    /// <summary>
    /// Gets the exclude areas.
    /// </summary>
    public IEnumerable<IEnumerable<PointF>> ExcludeAreas { get; private set; }

    /// <summary>
    /// Gets the time objects must be present in the picture. Unit is milliseconds.
    /// </summary>
    public int ObjectDuration { get; private set; }

    /// <summary>
    /// Gets the width percentage value the objects must be smaller than.
    /// </summary>
    public int ObjectWidth { get; private set; }

    /// <summary>
    /// Gets the height percentage value the objects must be smaller than.
    /// </summary>
    public int ObjectHeight { get; private set; }

    /// <summary>
    /// Gets the speed in which an object has traveled a certain percentage of its own length.
    /// </summary>
    public int TraveledDistance { get; private set; }

    /// <summary>
    /// Gets a value indicating whether if visual confirmation is used or not.
    /// </summary>
    public bool VisualConfirmation { get; private set; }
  }
}
