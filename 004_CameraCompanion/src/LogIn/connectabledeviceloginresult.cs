/*
 * Holds the outcome of a log-in to one device: the connection info it used, the per-device result
 * and the user's access level, which goes to the base class. ToString reports all three, while
 * TrackName uses only the result.
 */
using System;
using Axis.Core.Contracts;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Sites.Access.User;

namespace CameraCompanion.LogIn
{
	public class ConnectableDeviceLogInResult : DeviceLogInResultBase
	{
		public ConnectableDeviceLogInResult(LogInConnectionInfo loginConnectionInfo, LogInResultForDevice logInResult, UserAccessLevel userAccessLevel)
			: base(userAccessLevel)
		{
			Parameter.RequiresNotNull(loginConnectionInfo);
			this.LoginConnectionInfo = loginConnectionInfo;
			this.LogInResult = logInResult;
		}

		/// <summary>
		/// This overload sets the access level to Unknown and also requires logInResult to differ
		/// from the enum's default value, a check the three-argument constructor does not make.
		/// </summary>
		public ConnectableDeviceLogInResult(LogInConnectionInfo loginConnectionInfo, LogInResultForDevice logInResult)
			: this(loginConnectionInfo, logInResult, UserAccessLevel.Unknown)
		{
			Parameter.Requires(logInResult != default(LogInResultForDevice));
		}

		/// <summary>
		/// Only the result name is used here, without the connection info and access level that
		/// ToString adds.
		/// </summary>
		public override string TrackName
		{
			get { return this.LogInResult.ToString(); }
		}

		public LogInConnectionInfo LoginConnectionInfo { get; }

		public LogInResultForDevice LogInResult { get; }

		public override string ToString()
		{
			return FormattableString.Invariant($"Result is {this.LogInResult} for {this.LoginConnectionInfo}, access level: {this.UserAccessLevel}");
		}
	}
}
