/*
 * Keeps two sets of OAuth token credentials. The persisted pair is encrypted through the string
 * protector and kept in a setting. The runtime pair sits in a static field that lasts only as long
 * as the process. Reads of the persisted pair decrypt both values and bundle them with the client
 * credentials. A value that fails to decrypt with a format or cryptographic error is logged and
 * wipes the whole stored pair.
 */
using CameraCompanion.Sites.Access.Password;
using Axis.Web.OAuth;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using System;
using System.Security.Cryptography;
using OAuthCredentials = CameraCompanion.SignIn.SolmeBex.OAuth.OAuthCredentials;

namespace CameraCompanion.SignIn.SolmeBex.OAuth.Private
{
	internal class TokenCredentialsService : ITokenCredentialsService, CameraCompanion.SignIn.OAuth.ITokenCredentialsService
	{
		private readonly ITokenCredentialsSetting tokenCredentialsSetting;
		private readonly IStringProtector stringProtector;
		private readonly IClientCredentialsService clientCredentialsService;
		/// <summary>
		/// Because this field is static, runtime credentials stored through one instance are seen
		/// by every other instance until RemoveRuntimeCredentials clears them.
		/// </summary>
		private static TokenCredentials runtimeCredentials;

		public TokenCredentialsService(ITokenCredentialsSetting tokenCredentialsSetting,
										IStringProtector stringProtector,
										IClientCredentialsService clientCredentialsService)
		{
			this.tokenCredentialsSetting = tokenCredentialsSetting;
			this.stringProtector = stringProtector;
			this.clientCredentialsService = clientCredentialsService;
		}

		#region Implementation of ITokenCredentialsService

		/// <summary>
		/// Both values are decrypted on every read. If the token fails, the stored pair is cleared
		/// and &amp;&amp; stops before the secret is checked, so simply reading this property can
		/// erase stored credentials.
		/// </summary>
		public Boolean HasCredentials => !String.IsNullOrEmpty(GetUnprotectedString(tokenCredentialsSetting.Value.Token)) &&
                                         !String.IsNullOrEmpty(GetUnprotectedString(tokenCredentialsSetting.Value.TokenSecret));

		public Boolean HasRuntimeCredentials => runtimeCredentials != null;

		public TokenCredentials GetCredentials()
		{
			if (!HasCredentials)
			{
				return null;
			}
			OAuthCredentials storedCredentials = tokenCredentialsSetting.Value;
			String token = GetUnprotectedString(storedCredentials.Token);
			String tokenSecret = GetUnprotectedString(storedCredentials.TokenSecret);
			// Client credentials are fetched from their own service on each call and bundled with
			// the decrypted token pair.
			return new TokenCredentials(token, tokenSecret, clientCredentialsService.GetClientCredentials());
		}

		public TokenCredentials GetRuntimeCredentials()
		{
			return runtimeCredentials;
		}

        public void StoreCredentials(TokenCredentials tokenCredentials)
		{
			// Only encrypted values reach the setting, and GetUnprotectedString reverses this with
			// the matching local-computer call.
			String protectedToken = stringProtector.ProtectWithLocalComputer(tokenCredentials.Token);
			String protectedTokenSecret = stringProtector.ProtectWithLocalComputer(tokenCredentials.Secret);
			tokenCredentialsSetting.Value = new OAuthCredentials(protectedToken, protectedTokenSecret);
        }

		public void StoreRuntimeCredentials(TokenCredentials tokenCredentials)
		{
			runtimeCredentials = tokenCredentials;
		}

		public void RemoveCredentials()
		{
			// This writes an empty instance rather than null, so tokenCredentialsSetting.Value
			// stays non-null for the unguarded property reads above.
			tokenCredentialsSetting.Value = new OAuthCredentials();
		}

		public void RemoveRuntimeCredentials()
		{
			runtimeCredentials = null;
		}

		#endregion

		private String GetUnprotectedString(String protectedString)
		{
			try
			{
				return stringProtector.UnprotectWithLocalComputer(protectedString);
			}
			catch (FormatException exception)
			{
				Log.Info("Error with stored token. {0}", exception);
			}
			catch (CryptographicException exception)
			{
				Log.Info("Error with stored token. {0}", exception);
			}
            // This is reached only after one of the two caught exceptions; any other exception
            // propagates without clearing anything.
            RemoveCredentials();
			return null;
		}
	}
}
