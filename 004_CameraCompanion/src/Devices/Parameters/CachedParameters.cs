/*
 * Read-only snapshot of a device's resolutions and pan-tilt-zoom flags, taken once from the
 * constructor arguments.
 */
using CameraCompanion.Media.StreamProfiles.Resolutions;
using Axis.Core;
using Axis.Vapix.Ptz;
using System.Collections.Generic;

namespace CameraCompanion.Devices.Parameters
{
	public class CachedParameters
	{
		public CachedParameters(IEnumerable<Resolution> resolutions, PtzCapabilities ptzCapabilities)
		{
			Resolutions = resolutions;
			// With null capabilities, both support flags keep their default of false.
			if (ptzCapabilities != null)
			{
				HasPtzSupport = ptzCapabilities.IsPtzSupported;
				HasZoomSupport = ptzCapabilities.IsZoomSupported;
			}
		}

		public IEnumerable<Resolution> Resolutions { get; }

		public bool HasPtzSupport { get; }

		public bool HasZoomSupport { get; }
	}
}
