/*
 * Reads and writes a camera's motion detection windows through the parameter client. Each public
 * method fetches the Motion category together with the source and view counts, and turns every
 * parameter group ending in .Name into a MotionDetectionWindow. The include or exclude window is
 * then picked by its configured name. Reads fall back to an in-memory include window built from
 * the Medium preset and fixed bounds. Writes either update an existing window or add a new one,
 * and an add rereads the window from the camera. SetVmdConfigurationAsync writes the include
 * window first, then adds, updates or removes the exclude window depending on whether the
 * requested exclude rectangle is empty.
 */
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.Parameters;
using Axis.Vapix.Parameters.Properties;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Recordings.MotionDetection.Vmd1;
using CameraCompanion.Wrappers.Vapix.Param;
using Common.Settings;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Image = Axis.Vapix.Parameters.Properties.Image;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd1
{
	internal class MotionDetectionService : IMotionDetectionService
	{
		/// <summary>
		/// Default edges of a new window: left and top 100, right and bottom 9899.
		/// </summary>
		private const int DefaultBottom = 9899;
		/// <summary>
		/// A new exclude window with no existing counterpart gets zero object size, history and
		/// sensitivity instead of the Medium values.
		/// </summary>
		private const int DefaultExcludeWindowHistory = 0;
		private const int DefaultExcludeWindowSensitivity = 0;
		private const int DefaultLeft = 100;
		private const int DefaultRight = 9899;
		private const int DefaultTop = 100;
		private const int DefaultExcludeWindowObjectSize = 0;
		/// <summary>
		/// Id for windows not yet on the camera; windows parsed from the camera take their id from
		/// the group name instead.
		/// </summary>
		private const string DefaultId = "1";
		private const int DefaultVideoSourceCount = 1;
		private const string MotionCategory = "Motion";
		/// <summary>
		/// Prefix of a window's parameter group. The text after it is the window id, and removal
		/// rebuilds the group as this prefix plus the id.
		/// </summary>
		private const string MotionGroupPrefix = "Motion.M";

		/// <summary>
		/// Medium preset values, captured once in the constructor and given to every default
		/// include window.
		/// </summary>
		private readonly int defaultHistory;
		private readonly int defaultObjectSize;
		private readonly int defaultSensitivity;
		private readonly IExcludeMotionWindowNameSetting excludeMotionWindowNameSetting;
		private readonly IToVapixDeviceConverter toVapixDeviceConverter;
		private readonly IMotionDetectionRequestBuilder motionDetectionRequestBuilder;
		private readonly IMotionWindowNameSetting motionWindowNameSetting;
		private readonly IParamClientWrapper paramClientWrapper;
		private readonly IVideoMotionSensitivityHandler videoMotionSensitivityHandler;

		public MotionDetectionService(
			IMotionDetectionRequestBuilder motionDetectionRequestBuilder,
			IParamClientWrapper paramClientWrapper,
			IMotionWindowNameSetting motionWindowNameSetting,
			IPredefinedVideoMotionSensitivities predefinedVideoMotionSensitivities,
			IVideoMotionSensitivityHandler videoMotionSensitivityHandler,
			IExcludeMotionWindowNameSetting excludeMotionWindowNameSetting,
			IToVapixDeviceConverter toVapixDeviceConverter)
		{
			this.motionDetectionRequestBuilder = motionDetectionRequestBuilder;
			this.paramClientWrapper = paramClientWrapper;
			this.motionWindowNameSetting = motionWindowNameSetting;
			this.videoMotionSensitivityHandler = videoMotionSensitivityHandler;
			this.excludeMotionWindowNameSetting = excludeMotionWindowNameSetting;
			this.toVapixDeviceConverter = toVapixDeviceConverter;

			defaultObjectSize = predefinedVideoMotionSensitivities.Medium.ObjectSize;
			defaultHistory = predefinedVideoMotionSensitivities.Medium.History;
			defaultSensitivity = predefinedVideoMotionSensitivities.Medium.Sensitivity;
		}

		/// <summary>
		/// Never writes to the camera; returns null when no parsed window carries the include name.
		/// </summary>
		public async Task<MotionDetectionWindow> GetDefaultMotionDetectionWindowAsync(VapixCamera vapixCamera, CancellationToken ct)
		{
			Parameter.RequiresNotNull(vapixCamera);

			Log.Info("Gets default motion detection include window {0}", vapixCamera);

			var motionDetectionParams = await GetCameraParametersAsync(vapixCamera.Device, ct).ConfigureAwait(false);

			var windows = ParseMotionDetectionWindows(motionDetectionParams, vapixCamera);

			var includeWindowName = GetIncludeWindowName(vapixCamera);
			// Matching is by name only, using ordinal string equality, and the first match wins.
			return windows.FirstOrDefault(window => window.Name == includeWindowName);
		}


		/// <summary>
		/// Returns the stored include window if present. Otherwise it adds one with default bounds
		/// and Medium values and returns the window reread from the camera, which is null if no
		/// window of that name is found after the add.
		/// </summary>
		public async Task<MotionDetectionWindow> GetOrAddDefaultMotionDetectionWindowAsync(VapixCamera camera, CancellationToken ct)
		{
			Parameter.RequiresNotNull(camera);

			Log.Info("Gets or adds default motion detection include window {0}", camera);

			var motionDetectionParams = await GetCameraParametersAsync(camera.Device, ct).ConfigureAwait(false);

			var windows = ParseMotionDetectionWindows(motionDetectionParams, camera);

			var windowName = GetIncludeWindowName(camera);
			var window = windows.FirstOrDefault(item => item.Name == windowName);

			if (window != null)
			{
				return window;
			}

			var defaultWindow = CreateDefaultMotionDetectionWindow(camera, windowName);

			return await AddMotionDetectionWindowAsync(camera, defaultWindow, ct).ConfigureAwait(false);
		}

		/// <summary>
		/// Writes the window straight to the camera without reading it first; which parameters the
		/// request carries is left to the request builder.
		/// </summary>
		public Task SetMotionDetectionWindowAsync(Device device, MotionDetectionWindow motionDetectionWindow, CancellationToken ct)
		{
			Parameter.RequiresNotNull(device);
			Parameter.RequiresNotNull(motionDetectionWindow);

			Log.Info($"Setting motion detection window on {device}, {motionDetectionWindow.ImageSource}");
			var requestParams = motionDetectionRequestBuilder.MakeSetMotionDetectionWindowRequest(motionDetectionWindow);

			return paramClientWrapper.SetParametersAsync(device, requestParams, ct);
		}


		/// <summary>
		/// One parameter read serves both the device classification and the window parsing, so the
		/// names matched below follow this read.
		/// </summary>
		public async Task<Vmd1Configuration> GetVmdConfigurationAsync(Camera camera, CancellationToken ct)
		{
			Parameter.RequiresNotNull(camera);

			Log.Info("Gets the motion detection settings {0}", camera);

			var parameters = await GetCameraParametersAsync(camera.Device, ct).ConfigureAwait(false);

			var isMultipleViewDevice = IsMultipleViewDevice(parameters);
			// A multi-source device is passed as multi-port but not multiple-view. A single-source
			// device with several views is passed as both. For example, NbrOfSources 1 with
			// NbrOfViews 4 gives (true, true), and NbrOfSources 2 gives (true, false).
			var vapixCamera = await toVapixDeviceConverter.ToVapixCameraAsync(
				camera,
				IsMultiVideoSourceDevice(parameters) || isMultipleViewDevice,
				isMultipleViewDevice).ConfigureAwait(false);

			var windows = ParseMotionDetectionWindows(parameters, vapixCamera);

			return CreateVmdConfigurationFromWindows(vapixCamera, windows);
		}

		/// <summary>
		/// The include and exclude writes are separate requests, so a failure in the exclude step
		/// leaves the include change applied.
		/// </summary>
		public async Task SetVmdConfigurationAsync(Camera camera, Vmd1Configuration settings, CancellationToken ct)
		{
			Parameter.RequiresNotNull(camera);
			Parameter.RequiresNotNull(settings);

			Log.Info("Sets motion detection settings {0}", camera);

			var parameters = await GetCameraParametersAsync(camera.Device, ct).ConfigureAwait(false);

			var isMultipleViewDevice = IsMultipleViewDevice(parameters);
			var vapixCamera = await toVapixDeviceConverter.ToVapixCameraAsync(
				camera,
				IsMultiVideoSourceDevice(parameters) || isMultipleViewDevice,
				isMultipleViewDevice).ConfigureAwait(false);

			var windows = ParseMotionDetectionWindows(parameters, vapixCamera);
			// A null result here leads to an add rather than an update in the steps below.
			var motionDetectionWindow = windows.FirstOrDefault(window => window.Name == GetIncludeWindowName(vapixCamera));
			var excludeWindow = windows.FirstOrDefault(window => window.Name == GetExcludeWindowName(vapixCamera));

			await SetOrAddIncludeWindowAsync(vapixCamera, motionDetectionWindow, settings, ct).ConfigureAwait(false);
			await UpdateExcludeWindowAsync(vapixCamera, excludeWindow, settings, ct).ConfigureAwait(false);
		}

		/// <summary>
		/// Builds one window per group. Each parsed value overwrites the default, and a missing or
		/// non-numeric number becomes 0 rather than keeping the default. For example, group
		/// Motion.M2 with Left 500 and no Top gives Id 2, Left 500 and Top 0.
		/// </summary>
		private IList<MotionDetectionWindow> ParseMotionDetectionWindows(NameValueCollection motionDetectionParams, VapixCamera camera)
		{
			var motionDetectionWindows = new List<MotionDetectionWindow>();
			var groups = GetMotionDetectionGroups(motionDetectionParams);

			foreach (var group in groups)
			{
				var windowName = ParamToString(motionDetectionParams.GetValues(group + ".Name"));

				// The default only seeds the object; its name comes from the group and all other
				// fields are overwritten below.
				var window = CreateDefaultMotionDetectionWindow(camera, windowName);

				window.Id = GetIdFromGroup(group);
				window.Group = group;
				window.Left = ParamToInt(motionDetectionParams.GetValues(group + ".Left"));
				window.Right = ParamToInt(motionDetectionParams.GetValues(group + ".Right"));
				window.Top = ParamToInt(motionDetectionParams.GetValues(group + ".Top"));
				window.Bottom = ParamToInt(motionDetectionParams.GetValues(group + ".Bottom"));
				window.ImageSource = ParamToInt(motionDetectionParams.GetValues(group + ".ImageSource"));
				window.History = ParamToInt(motionDetectionParams.GetValues(group + ".History"));
				window.ObjectSize = ParamToInt(motionDetectionParams.GetValues(group + ".ObjectSize"));
				window.Sensitivity = ParamToInt(motionDetectionParams.GetValues(group + ".Sensitivity"));
				// Any WindowType other than exactly include, even a missing one, marks the window
				// as exclude.
				window.IsExclude = ParamToString(motionDetectionParams.GetValues(group + ".WindowType")) != "include";

				motionDetectionWindows.Add(window);
			}

			return motionDetectionWindows;
		}

		/// <summary>
		/// Multi-source devices are checked first, so the two device kinds never both hold. A
		/// missing or non-numeric view count means a single view.
		/// </summary>
		private static bool IsMultipleViewDevice(NameValueCollection parameters)
		{
			if (IsMultiVideoSourceDevice(parameters))
			{
				return false;
			}

			return int.TryParse(parameters[Image.NbrOfViews], out var result) && result > 1;
		}

		/// <summary>
		/// On a multi-port device that is not multiple-view, the one-based source index is
		/// appended, so setting value V with VideoSourceIndex 1 gives V2 and each source has its
		/// own window. Otherwise every source shares the plain name.
		/// </summary>
		private string GetIncludeWindowName(VapixCamera camera)
		{
			if (camera.IsMultiplePortButNotMultipleView)
			{
				return motionWindowNameSetting.Value + (camera.VideoSourceIndex + 1);
			}

			return motionWindowNameSetting.Value;
		}


		/// <summary>
		/// Builds an unsaved include window with the default id, no group, Medium values and
		/// default edges. Multiple-view devices always use image source 0, other cameras their own
		/// video source index.
		/// </summary>
		private MotionDetectionWindow CreateDefaultMotionDetectionWindow(VapixCamera camera, string name)
		{
			return new MotionDetectionWindow(
				DefaultId,
				null,
				name,
				false,
				defaultObjectSize,
				defaultHistory,
				defaultSensitivity,
				DefaultLeft,
				DefaultRight,
				DefaultTop,
				DefaultBottom,
				camera.IsMultipleViewDevice ? 0 : camera.VideoSourceIndex);
		}

		/// <summary>
		/// After adding, it rereads the Motion category so the returned window carries the group
		/// and id parsed from the camera instead of the defaults it was built with.
		/// </summary>
		private async Task<MotionDetectionWindow> AddMotionDetectionWindowAsync(VapixCamera camera, MotionDetectionWindow motionDetectionWindow,
			CancellationToken ct = default)
		{
			Log.Info("Adds motion detection window to {0}", camera);

			var requestParams = motionDetectionRequestBuilder.MakeAddMotionDetectionWindowParametersRequest(motionDetectionWindow);

			await paramClientWrapper.AddParametersAsync(camera.Device, "Motion", "motion", requestParams, ct).ConfigureAwait(false);

			return await GetWindowByNameAsync(camera, motionDetectionWindow.Name, ct).ConfigureAwait(false);
		}

		private async Task<MotionDetectionWindow> GetWindowByNameAsync(VapixCamera camera, string name, CancellationToken ct)
		{
			Log.Info("Gets the motion detection window {0}", camera);

			// Only the Motion category is requested; the already classified camera is reused for
			// parsing.
			var result = await paramClientWrapper.GetParametersAsync(camera.Device, new[] { MotionCategory }, ct).ConfigureAwait(false);

			var windows = ParseMotionDetectionWindows(result, camera);

			return windows.FirstOrDefault(window => window.Name == name);
		}

		/// <summary>
		/// A single request covers the source count, the first source's aspect ratio, the whole
		/// Motion category and the view count.
		/// </summary>
		private Task<NameValueCollection> GetCameraParametersAsync(Device device, CancellationToken ct)
		{
			var parameters = new List<string>
			{
				ImageSource.NbrOfSources,
				ImageSource.I(0).Sensor.AspectRatio,
				MotionCategory,
				Image.NbrOfViews
			};
			return paramClientWrapper.GetParametersAsync(device, parameters, ct);
		}

		/// <summary>
		/// True only for a parseable NbrOfSources above 1; a missing or non-numeric value counts as
		/// one source.
		/// </summary>
		private static bool IsMultiVideoSourceDevice(NameValueCollection parameters)
		{
			return int.TryParse(parameters[ImageSource.NbrOfSources], out var result) && result > 1;
		}

		/// <summary>
		/// Stored edges become rectangles with width Right minus Left and height Bottom minus Top.
		/// For example, the defaults 100, 100, 9899, 9899 give a rectangle at (100, 100) sized 9799
		/// by 9799.
		/// </summary>
		private Vmd1Configuration CreateVmdConfigurationFromWindows(VapixCamera camera, IList<MotionDetectionWindow> windows)
		{
			var includeWindow = windows.FirstOrDefault(window => window.Name == GetIncludeWindowName(camera));
			var exludeWindow = windows.FirstOrDefault(window => window.Name == GetExcludeWindowName(camera));

			// A missing include window is replaced in memory only, so the configuration always has
			// an include rectangle and a sensitivity, and nothing is written to the camera.
			if (includeWindow == null)
			{
				includeWindow = CreateDefaultMotionDetectionWindow(camera, GetIncludeWindowName(camera));
			}

			var includeRectangle = new Rectangle(includeWindow.Left, includeWindow.Top, includeWindow.Right - includeWindow.Left,
				includeWindow.Bottom - includeWindow.Top);

			// An absent exclude window is reported as Rectangle.Empty, the value
			// SetVmdConfigurationAsync treats as a request to remove it.
			var excludeRectangle = Rectangle.Empty;

			if (exludeWindow != null)
			{
				excludeRectangle = new Rectangle(exludeWindow.Left, exludeWindow.Top, exludeWindow.Right - exludeWindow.Left,
					exludeWindow.Bottom - exludeWindow.Top);
			}

			// The sensitivity level is derived from the include window alone.
			return new Vmd1Configuration(
				includeRectangle,
				excludeRectangle,
				videoMotionSensitivityHandler.GetMotionDetectionSensitivity(includeWindow));
		}

		/// <summary>
		/// Adds a new include window when none exists, and otherwise updates the existing one while
		/// keeping its id and group. Bounds and sensitivity come from the settings in both cases.
		/// </summary>
		private Task SetOrAddIncludeWindowAsync(VapixCamera camera, MotionDetectionWindow includeWindow, Vmd1Configuration settings,
			CancellationToken ct)
		{
			if (includeWindow == null)
			{
				var mdw = CreateIncludeWindowFromSettings(settings, camera, null);
				return AddMotionDetectionWindowAsync(camera, mdw, ct);
			}

			var motionDetectionWindow = CreateIncludeWindowFromSettings(settings, camera, includeWindow);
			return SetMotionDetectionWindowAsync(camera.Device, motionDetectionWindow, ct);
		}

		/// <summary>
		/// An empty requested rectangle removes any existing exclude window and does nothing
		/// otherwise. A non-empty one is updated in place when a window exists and added when none
		/// does.
		/// </summary>
		private async Task UpdateExcludeWindowAsync(VapixCamera camera, MotionDetectionWindow currentExcludeWindow, Vmd1Configuration settings,
			CancellationToken ct)
		{
			// Rectangle equality compares position and size, so only a zero-sized rectangle at the
			// origin counts as empty.
			if (settings.ExcludeWindow == Rectangle.Empty)
			{
				if (currentExcludeWindow != null)
				{
					await RemoveMotionDetectionWindowAsync(camera, currentExcludeWindow, ct).ConfigureAwait(false);
				}

				return;
			}

			var excludeWindow = CreateExcludeWindowFromSettings(camera, currentExcludeWindow, settings);

			if (currentExcludeWindow == null)
			{
				await AddMotionDetectionWindowAsync(camera, excludeWindow, ct).ConfigureAwait(false);
			}
			else
			{
				await SetMotionDetectionWindowAsync(camera.Device, excludeWindow, ct).ConfigureAwait(false);
			}
		}

		/// <summary>
		/// Removes the whole group; for example, id 3 removes Motion.M3.
		/// </summary>
		private Task RemoveMotionDetectionWindowAsync(VapixCamera camera, MotionDetectionWindow motionDetectionWindow, CancellationToken ct)
		{
			Parameter.RequiresNotNull(camera);
			Parameter.RequiresNotNull(motionDetectionWindow);
			Log.Info(
				"Removing the motion detection window on {0}, video source index: {1}", 
				camera,
				camera.VideoSourceIndex);

			// A non-numeric id, such as the empty id parsed from a group without the prefix,
			// throws VapixProtocolException before any request is sent.
			if (!int.TryParse(motionDetectionWindow.Id, out var id))
			{
				throw new VapixProtocolException(motionDetectionWindow.Id);
			}

			var parameters = new[] {MotionGroupPrefix + id};
			return paramClientWrapper.RemoveParametersAsync(camera.Device, parameters, ct);
		}

		/// <summary>
		/// Any key ending in .Name yields a group made of the text before its first .Name, so
		/// Motion.M1.Name gives Motion.M1.
		/// </summary>
		private static IEnumerable<string> GetMotionDetectionGroups(NameValueCollection parameters)
		{
			IList<string> groups = new List<string>();

			foreach (var parameter in parameters.AllKeys)
			{
				if (parameter.EndsWith(".Name", StringComparison.CurrentCulture))
				{
					var length = parameter.IndexOf(".Name", StringComparison.CurrentCulture);
					groups.Add(parameter.Substring(0, length));
				}
			}

			return groups;
		}

		/// <summary>
		/// A null value list gives an empty string; otherwise the first value is returned, or null
		/// if the list is empty.
		/// </summary>
		private static string ParamToString(IEnumerable<string> names)
		{
			return names != null ? names.FirstOrDefault() : string.Empty;
		}

		/// <summary>
		/// Missing keys and non-numeric text both give 0; when a key has several values only the
		/// first is parsed.
		/// </summary>
		private static int ParamToInt(IEnumerable<string> names)
		{
			if (!int.TryParse(names == null ? string.Empty : names.FirstOrDefault(), out var result))
			{
				result = 0;
			}

			return result;
		}

		/// <summary>
		/// The handler turns the requested level into object size, history and sensitivity, and
		/// gets the existing window, or null for a new one. Id and group are kept from the existing
		/// window, and the edges come from the settings rectangle.
		/// </summary>
		private MotionDetectionWindow CreateIncludeWindowFromSettings(Vmd1Configuration settings, VapixCamera camera, MotionDetectionWindow includeWindow)
		{
			var sensitivity = videoMotionSensitivityHandler.GetVideoMotionSensitivity(settings.Sensitivity, includeWindow);

			return new MotionDetectionWindow(
				includeWindow != null ? includeWindow.Id : DefaultId,
				includeWindow?.Group,
				GetIncludeWindowName(camera),
				false,
				sensitivity.ObjectSize,
				sensitivity.History,
				sensitivity.Sensitivity,
				settings.IncludeWindow.Left,
				settings.IncludeWindow.Right,
				settings.IncludeWindow.Top,
				settings.IncludeWindow.Bottom,
				camera.IsMultipleViewDevice ? 0 : camera.VideoSourceIndex);
		}

		/// <summary>
		/// Keeps the existing window's id, object size, history and sensitivity, while a new window
		/// gets the default id and zeros. The group is always null and only the edges come from the
		/// settings.
		/// </summary>
		private MotionDetectionWindow CreateExcludeWindowFromSettings(VapixCamera camera, MotionDetectionWindow excludeWindow,
			Vmd1Configuration settings)
		{
			return new MotionDetectionWindow(
				excludeWindow != null ? excludeWindow.Id : DefaultId,
				null,
				GetExcludeWindowName(camera),
				true,
				excludeWindow?.ObjectSize ?? DefaultExcludeWindowObjectSize,
				excludeWindow?.History ?? DefaultExcludeWindowHistory,
				excludeWindow?.Sensitivity ?? DefaultExcludeWindowSensitivity,
				settings.ExcludeWindow.Left,
				settings.ExcludeWindow.Right,
				settings.ExcludeWindow.Top,
				settings.ExcludeWindow.Bottom,
				camera.IsMultipleViewDevice ? 0 : camera.VideoSourceIndex);
		}


		/// <summary>
		/// Takes the text after the prefix length whenever the prefix occurs, so Motion.M12 gives
		/// 12. A group without the prefix gives an empty id.
		/// </summary>
		private static string GetIdFromGroup(string group)
		{
			if (group.IndexOf(MotionGroupPrefix, StringComparison.Ordinal) >= 0)
			{
				return group.Substring(MotionGroupPrefix.Length);
			}

			return string.Empty;
		}

		/// <summary>
		/// Follows the same naming scheme as the include window, using the exclude name setting.
		/// </summary>
		private string GetExcludeWindowName(VapixCamera camera)
		{
			if (camera.IsMultiplePortButNotMultipleView)
			{
				return excludeMotionWindowNameSetting.Value + (camera.VideoSourceIndex + 1);
			}

			return excludeMotionWindowNameSetting.Value;
		}
	}
}
