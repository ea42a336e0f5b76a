/*
 * Translates video element failures into ActualState error states. The AxisVideoException overload
 * checks Category and HR against a fixed series of rules, and the first match wins. Known cases
 * are logged as warnings and reported to telemetry as nonfatal, except the connection error.
 * Out-of-memory triggers fail-fast and a rethrow instead of returning a state. Unmatched VMR
 * errors become RenderingError, and anything else becomes ConnectionError.
 */
namespace CameraCompanion.Media.Video.Private
{
	using System;
	using AxisVideoElementLib;

	using Axis.Core.Logging;

	using global::Common.ExceptionHandling;
	using global::Common.Telemetry;

	using Telemetry;

	/// <summary>
	/// Class for handling the video control exceptions
	/// </summary>
	internal class VideoExceptionHandler : IVideoExceptionHandler
	{
		private readonly IFailFastService failFastService;

		/// <summary>
		/// Initializes a new instance of the <see cref="VideoExceptionHandler" /> class.
		/// </summary>
		public VideoExceptionHandler(IFailFastService failFastService)
		{
			this.failFastService = failFastService;
		}

		/// <inheritdoc />
		public ActualState GetErrorStateForException(AxisVideoException videoException)
		{
			// A missing component or module under Source means the decoder could not be loaded, so
			// this returns DecoderError.
			if (videoException.Category == AxisVideoErrorCategory.Source && (videoException.HR == DirectShowErrorConstants.ComponentMissing || videoException.HR == DirectShowErrorConstants.ModuleNotFound))
			{
				LogKnownException("Decoder error", videoException);
				return ActualState.DecoderError;
			}

			// The message must stay exactly "Connection error", because LogKnownException compares
			// against that text to skip telemetry; changing it would start tracking this case.
			if (videoException.Category == AxisVideoErrorCategory.Source && videoException.HR == DirectShowErrorConstants.CannotLoadSourceFilter)
			{
				LogKnownException("Connection error", videoException);
				return ActualState.ConnectionError;
			}

			// This specific VMR case must be checked before the generic VMR branches further down,
			// otherwise it would be classified differently.
			if (videoException.Category == AxisVideoErrorCategory.VMR && videoException.HR == DirectShowErrorConstants.DDrawCapsNotSuitable)
			{
				LogKnownException("VMR not available, assuming insufficient driver capabilities", videoException);
				return ActualState.RenderingError;
			}

			if (videoException.Category == AxisVideoErrorCategory.D3D && videoException.HR == DirectShowErrorConstants.D3D9NotAvailable)
			{
				LogKnownException("D3D9 failed, at least one graphic card lack some DirectX capabilities", videoException);
				return ActualState.RenderingError;
			}

			// The Overlay category is matched against small raw HR values rather than the
			// DirectShow constants.
			if (videoException.Category == AxisVideoErrorCategory.Overlay && videoException.HR == 0x00000001)
			{
				LogKnownException("No hardware acceleration available", videoException);
				return ActualState.RenderingError;
			}

			if (videoException.Category == AxisVideoErrorCategory.Overlay && videoException.HR == 0x00000002)
			{
				// This case is logged at Info level and bypasses LogKnownException, so it is
				// neither warned about nor tracked.
				Log.Info("AVE connection error, can't open while closing: {0}", videoException.Message);
				return ActualState.ConnectionError;
			}

			// A VMR error with ComponentMissing stops here with MediaComponentError, before the
			// catch-all VMR branch. A VideoBuffer error with any other HR falls through and ends
			// as ConnectionError.
			if (videoException.Category == AxisVideoErrorCategory.VideoBuffer || videoException.Category == AxisVideoErrorCategory.VMR)
			{
				if (videoException.HR == DirectShowErrorConstants.ComponentMissing)
				{
					LogKnownException("One or more DirectShow components is missing.", videoException);
					return ActualState.MediaComponentError;
				}
			}

			if (videoException.Category == AxisVideoErrorCategory.Source && videoException.HR == DirectShowErrorConstants.NoAudioHardware)
			{
				LogKnownException("No audio hardware available when trying to play video with audio.", videoException);
				return ActualState.NoAudioHardware;
			}

			// No state is returned on this path. After logging and calling FailFast, the exception
			// is rethrown to the caller.
			if (videoException.Category == AxisVideoErrorCategory.Undetermined && videoException.HR == DirectShowErrorConstants.OutOfMemory)
			{
				Log.Error("Axis Video Element - Out of memory exception: {0}", videoException);
				this.failFastService.FailFast("Axis Video Element - Out of memory exception.", videoException);
				throw videoException;
			}

			// Any VMR error not matched above is treated as a rendering problem.
			if (videoException.Category == AxisVideoErrorCategory.VMR)
			{
				Log.Error("Unknown VMR error: {0}", videoException);
				return ActualState.RenderingError;
			}

			// The catch-all for every remaining category and HR combination.
			Log.Error("Unknown connection error: {0}", videoException);
			return ActualState.ConnectionError;
		}

		/// <inheritdoc />
		public ActualState GetErrorStateForException(InvalidOperationException exception)
		{
			// This overload ignores the exception's details and always maps it to NotReady,
			// logging only at Info level.
			Log.Info("The control was unloaded before the video was opened: {0}", exception);
			return ActualState.NotReady;
		}

		/// <summary>
		/// Logs that an known error has occured plus associated hresult and exception category.
		/// </summary>
		private static void LogKnownException(string errorMessage, AxisVideoException videoException)
		{
			// The HR is printed in hexadecimal through the X format specifier.
			Log.Warn("{0}. Category: {1}, HResult: 0x{2:X}", errorMessage, videoException.Category, videoException.HR);

			// Connection errors are not tracked.
			if (errorMessage.Equals("Connection error", StringComparison.CurrentCultureIgnoreCase))
			{
				// The comparison ignores case, so only the "Connection error" message passed by
				// the CannotLoadSourceFilter branch skips telemetry.
				return;
			}

			TrackException(videoException, errorMessage);
		}

		private static void TrackException(AxisVideoException videoException, string errorMessage)
		{
			// Attaches the video error details and the message to the nonfatal exception report.
			var track = TrackData.Create()
				.AddVideoError(videoException)
				.AddErrorMessage(errorMessage);

			Track.NonfatalException(videoException, track);
		}
	}
}
