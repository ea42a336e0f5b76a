/*
 * Checks whether the web services can be reached by requesting a salt; the salt itself is
 * discarded. The request is cancelled after five seconds through a token source from the time
 * source.
 */
using Axis.Core.Logging;
using Axis.Web;
using Axis.Web.Cryptography;
using System;
using System.Threading.Tasks;

namespace CameraCompanion.SetupWizard.ReadyToInstall.Private
{
	internal class WebServicesConnectionChecker : IWebServicesConnectionChecker
	{
		private static readonly TimeSpan TimeOut = TimeSpan.FromSeconds(5);
		private readonly ISaltService saltService;
		private readonly ITimeSource timeSource;

		public WebServicesConnectionChecker(
			ISaltService saltService,
			ITimeSource timeSource
		)
		{
			this.saltService = saltService;
			this.timeSource = timeSource;
		}

		public async Task<bool> CanConnectToAccWebServicesAsync()
		{
			Log.Info("Checking connection to ACCWS by requesting salt");
			// using var disposes the token source on every exit path, including the early returns
			// in the catch blocks.
			using var cts = timeSource.CreateCtsCanceledAfter(TimeOut);
			try
			{
				await saltService.GetSaltAsync(cts.Token);
			}
			catch (AxisWebException exception)
			{
				// An AxisWebException or a timeout returns false instead of propagating; any other
				// exception still reaches the caller.
				Log.Warn($"No connection to ACCWS, {exception.Message}");
				return false;
			}
			catch (OperationCanceledException)
			{
				Log.Warn("Timed out when trying to connect to ACCWS");
				return false;
			}

			Log.Info("Successfully obtained salt from ACCWS");
			return true;
		}
	}
}
