/*
 * Lists, creates, updates and removes stream profiles on a camera, translating between the app's
 * profile model and the Vapix model. Each method follows the same steps: check its arguments,
 * convert the Device into a VapixDevice through the injected converter, convert profiles with the
 * static StreamProfileConverter, then call the stream profile client. A VapixException from the
 * client is logged as a warning with the device and exception text, then rethrown, so callers
 * still see the original exception.
 */
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.StreamProfiles;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Media.StreamProfiles.Private.Converters;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using AxisStreamProfile = Axis.Vapix.StreamProfiles.StreamProfile;
using CameraCompanionStreamProfile = CameraCompanion.Media.StreamProfiles.StreamProfile;

namespace CameraCompanion.Wrappers.Vapix.StreamProfiles.Private
{
	internal class StreamProfileClientWrapper : IStreamProfileClientWrapper
	{
		private readonly IStreamProfileClient streamProfileClient;
		private readonly IToVapixDeviceConverter toVapixDeviceConverter;

		public StreamProfileClientWrapper(IStreamProfileClient streamProfileClient, IToVapixDeviceConverter toVapixDeviceConverter)
		{
			this.streamProfileClient = streamProfileClient;
			this.toVapixDeviceConverter = toVapixDeviceConverter;
		}

		public async Task<IEnumerable<CameraCompanionStreamProfile>> GetStreamProfilesAsync(Device device, IEnumerable<string> streamProfileNames,
			CancellationToken ct)
		{
			Parameter.RequiresNotNull(device, nameof(device));
			Parameter.RequiresNotNull(streamProfileNames, nameof(streamProfileNames));

			VapixDevice vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);
			// Declared before the try so the result can be used after it; the catch block
			// rethrows, so this is assigned whenever execution reaches the conversion.
			IEnumerable<AxisStreamProfile> streamProfiles;
			try
			{
				streamProfiles = await this.streamProfileClient.ListStreamProfilesAsync(vapixDevice, streamProfileNames, ct)
					.ConfigureAwait(false);
			}
			catch (VapixException exception)
			{
				Log.Warn($"Failed to get stream profiles from device: {device}, {exception}");
				// A bare throw keeps the original stack trace; only VapixException is logged here,
				// and any other exception type passes through with no warning.
				throw;
			}

			// The conversion runs outside the try, so an exception thrown while converting is not
			// logged by the handler above.
			return StreamProfileConverter.ConvertStreamProfiles(streamProfiles);
		}

		public async Task CreateStreamProfilesAsync(Device device, IEnumerable<CameraCompanionStreamProfile> streamProfiles, CancellationToken ct)
		{
			Parameter.RequiresNotNull(device, nameof(device));
			Parameter.RequiresNotNull(streamProfiles, nameof(streamProfiles));

			VapixDevice vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);
			// Each profile is converted on its own through the single-profile overload, and ToList
			// forces every conversion to run now, before the request is sent and outside the
			// logging handler.
			var vapixStreamProfiles = streamProfiles.Select(StreamProfileConverter.ConvertStreamProfiles).ToList();
			try
			{
				await this.streamProfileClient.CreateStreamProfilesAsync(vapixDevice, vapixStreamProfiles, ct)
					.ConfigureAwait(false);
			}
			catch (VapixException exception)
			{
				Log.Warn($"Failed to create stream profiles on device: {device}, {exception}");
				throw;
			}
		}

		public async Task UpdateStreamProfileAsync(Device device, CameraCompanionStreamProfile streamProfile, CancellationToken ct)
		{
			Parameter.RequiresNotNull(device, nameof(device));
			Parameter.RequiresNotNull(streamProfile, nameof(streamProfile));

			var vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);
			// The same single-profile conversion used per item in CreateStreamProfilesAsync; it
			// also runs before the try, so its failures are not logged.
			var axisProfile = StreamProfileConverter.ConvertStreamProfiles(streamProfile);
			try
			{
				await this.streamProfileClient.UpdateStreamProfileAsync(vapixDevice, axisProfile, ct)
					.ConfigureAwait(false);
			}
			catch (VapixException exception)
			{
				Log.Warn($"Failed to update the stream profile on device: {device}, {exception}");
				throw;
			}
		}

		public async Task RemoveStreamProfilesAsync(Device device, IReadOnlyCollection<string> streamProfileNames, CancellationToken ct)
		{
			Parameter.RequiresNotNull(device, nameof(device));
			Parameter.RequiresNotNull(streamProfileNames, nameof(streamProfileNames));

			VapixDevice vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);
			try
			{
				await this.streamProfileClient.RemoveStreamProfilesAsync(vapixDevice, streamProfileNames, ct)
					.ConfigureAwait(false);
			}
			catch (VapixException exception)
			{
				Log.Warn($"Failed to remove specified stream profiles from device: {device}, {exception}");
				throw;
			}
		}
	}
}
