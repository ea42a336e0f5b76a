/*
 * Supplies default stream profile names, name prefixes and frame rates, and builds default high
 * and low stream profiles for a camera. High and low names can also be derived from flags and a
 * video source index without a camera object. GetQualityForProfileName maps a profile name back to
 * a quality.
 */
using CameraCompanion.Cameras;

namespace CameraCompanion.Media.StreamProfiles
{
	public interface IStreamProfileSettingsService
	{
		string DefaultMotionProfileNamePrefix { get; }
		string DefaultContinuousProfileNamePrefix { get; }
		string DefaultHighProfileNamePrefix { get; }
		string DefaultLowProfileNamePrefix { get; }
		int DefaultHighStreamProfileFrameRate { get; }
		int DefaultLowStreamProfileFrameRate { get; }

		string GetDefaultHighProfileName(VapixCamera camera);
		string GetDefaultHighProfileName(bool isMultiplePortDevice, bool isMultipleViewDevice, uint videoSourceIndex);
		string GetDefaultLowProfileName(VapixCamera camera);
		string GetDefaultLowProfileName(bool isMultiplePortDevice, bool isMultipleViewDevice, uint videoSourceIndex);
		string GetDefaultMotionProfileName(VapixCamera camera);
		string GetDefaultContinuousProfileName(VapixCamera camera);
		StreamProfile GetDefaultHighStreamProfile(VapixCamera camera);
		StreamProfile GetDefaultLowStreamProfile(VapixCamera camera);
		StreamProfileQuality GetQualityForProfileName(string streamProfileName);
	}
}
