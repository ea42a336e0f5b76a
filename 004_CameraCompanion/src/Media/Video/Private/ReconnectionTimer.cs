/*
 * Counts consecutive failed connection attempts and returns a back-off interval that grows in
 * three tiers, taking the values from ConnectionConfiguration. Each call to
 * NextReconnectionInterval counts one more failure, and Reset returns the count to zero so that
 * the short interval is used again.
 */
namespace CameraCompanion.Media.Video.Private
{
	using System;

	using Axis.Core.Logging;

	/// <summary>
	/// Used for calculating when to reconnect after a connection error.
	/// </summary>
	internal class ReconnectionTimer : IReconnectionTimer
	{
		// settings:
		private const int AllowedShortReconnectionAttempts = 2;
		/// <summary>
		/// The limits are cumulative: attempts 1–2 use the short interval, attempts 3–7 the normal
		/// one, and attempt 8 onwards the long one.
		/// </summary>
		private const int AllowedNormalReconnectionAttempts = 7;

		private readonly ConnectionConfiguration connectionConfiguration;
		private int failedConnectionAttempts;
		private readonly ILog log = Log.Create();

		public ReconnectionTimer(IConnectionConfigurationSetting connectionConfigurationSetting)
		{
			// The configuration is read once here, so a new object assigned to the setting's Value
			// later is not seen by this timer.
			this.connectionConfiguration = connectionConfigurationSetting.Value;
		}

		/// <inheritdoc />
		public TimeSpan NextReconnectionInterval()
		{
			// The count is incremented before the comparison, so the first call counts as attempt
			// 1. With the defaults, calls return 2s, 2s, then 30s five times, then 5 minutes from
			// then on.
			this.failedConnectionAttempts++;

			TimeSpan interval;
			if (this.failedConnectionAttempts <= AllowedShortReconnectionAttempts)
			{
				interval = this.connectionConfiguration.ShortReconnectionInterval;
			}
			else if (this.failedConnectionAttempts <= AllowedNormalReconnectionAttempts)
			{
				interval = this.connectionConfiguration.NormalReconnectionInterval;
			}
			else
			{
				interval = this.connectionConfiguration.LongReconnectionInterval;
			}

			this.log.Info("Reconnection attempts: {0}. Next reconnection interval: {1}", this.failedConnectionAttempts, interval);

			return interval;
		}

		public void Reset()
		{
			this.log.Info("Connection timer reset.");
			this.failedConnectionAttempts = 0;
		}
	}
}
