/*
 * Awaits a Vapix client task and rethrows its Vapix failures as the matching Nvr exception types,
 * so network-storage code sees Nvr errors in place of Vapix ones. The two overloads, one for plain
 * tasks and one for tasks with a result, use the same mapping.
 */
using System.Threading.Tasks;

using Axis.Vapix;

using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;

using JetBrains.Annotations;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr
{
	internal static class NvrClientCallsWrapper
	{
		[NotNull]
		public static async Task AwaitNvrRequestAsync([NotNull] this Task request)
		{
			// Catch clauses are tried top to bottom and the first match wins, so each specific
			// mapping comes before the general VapixException one; exceptions of any other type
			// propagate unchanged.
			try
			{
				await request;
			}
			catch (UserSetupRequiredException)
			{
				throw new NvrUserSetupRequiredException(null, null);
			}
			catch (VapixProtocolException exception)
			{
				throw new NvrProtocolException(innerException: exception);
			}
			catch (NoContactException exception)
			{
				throw new NvrNoContactException(innerException: exception);
			}
			catch (InvalidCredentialsException exception)
			{
				throw new NvrInvalidCredentialsException(innerException: exception);
			}
			catch (VapixException exception)
			{
				throw new NvrException(innerException: exception);
			}
		}

		/// <summary>
		/// On success the awaited result is returned untouched.
		/// </summary>
		public static async Task<T> AwaitNvrRequestAsync<T>([NotNull] this Task<T> request)
		{
			try
			{
				return await request;
			}
			catch (UserSetupRequiredException)
			{
				throw new NvrUserSetupRequiredException(null, null);
			}
			catch (VapixProtocolException exception)
			{
				throw new NvrProtocolException(innerException: exception);
			}
			catch (NoContactException exception)
			{
				throw new NvrNoContactException(innerException: exception);
			}
			catch (InvalidCredentialsException exception)
			{
				throw new NvrInvalidCredentialsException(innerException: exception);
			}
			catch (VapixException exception)
			{
				// Catches Vapix failures not matched by the clauses above.
				throw new NvrException(innerException: exception);
			}
		}
	}
}
