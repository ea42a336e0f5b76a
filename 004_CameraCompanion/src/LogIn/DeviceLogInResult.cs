/*
 * Carries one device's log-in outcome together with the connection it was made over and the access
 * level the device granted; ResultMerger reads a set of these to decide the overall attempt
 * result.
 */
using System;
using Axis.Core.Contracts;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Sites.Access.User;

namespace CameraCompanion.LogIn
{
    public class DeviceLogInResult
    {
        public DeviceLogInResult(DeviceConnectionInfo deviceConnectionInfo, LogInResultForDevice logInResult, UserAccessLevel userAccessLevel)
        {
            Parameter.RequiresNotNull(deviceConnectionInfo);
            DeviceConnectionInfo = deviceConnectionInfo;

            LogInResult = logInResult;
            UserAccessLevel = userAccessLevel;
        }

        /// <summary>
        /// Shorthand for failed or interrupted attempts: the level is forced to Unknown, and
        /// passing Ok is rejected, so a result built here never claims success without a level.
        /// </summary>
        public DeviceLogInResult(DeviceConnectionInfo deviceConnectionInfo, LogInResultForDevice logInResult)
            : this(deviceConnectionInfo, logInResult, UserAccessLevel.Unknown)
        {
            Parameter.Requires(logInResult != LogInResultForDevice.Ok);
        }

        public DeviceConnectionInfo DeviceConnectionInfo { get; }
        public LogInResultForDevice LogInResult { get; }
        public UserAccessLevel UserAccessLevel { get; }

        public override string ToString()
        {
            return FormattableString.Invariant($"Result is {LogInResult} for {DeviceConnectionInfo}, access level: {UserAccessLevel}");
        }
    }
}
