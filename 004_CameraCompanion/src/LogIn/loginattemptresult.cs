/*
 * Pairs a log-in result with the user's access level.
 */
using Axis.Core.Contracts;
using CameraCompanion.Sites.Access.User;

namespace CameraCompanion.LogIn
{
	internal class LogInAttemptResult
	{
		public LogInAttemptResult(LogInResult logInResult, UserAccessLevel userAccessLevel)
		{
			LogInResult = logInResult;
			UserAccessLevel = userAccessLevel;
		}

		/// <summary>
		/// The short form is for failures only: an Ok result must come with its access level
		/// through the other constructor.
		/// </summary>
		public LogInAttemptResult(LogInResult logInResult)
			: this(logInResult, UserAccessLevel.Unknown)
		{
			Parameter.Requires(logInResult != LogInResult.Ok);
		}

		public LogInResult LogInResult { get; }
		public UserAccessLevel UserAccessLevel { get; }
	}
}
