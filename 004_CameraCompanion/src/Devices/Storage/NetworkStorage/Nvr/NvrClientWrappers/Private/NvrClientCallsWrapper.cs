/*
 * Awaits a VAPIX client task and rethrows its VAPIX failures as the matching NVR exception types,
 * so callers of the NVR wrappers handle a single exception family. Both overloads cover the same
 * four cases in the same order, and the generic one also passes the awaited result through.
 */
using System.Threading.Tasks;
using Axis.Vapix;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers.Private
{
	internal static class NvrClientCallsWrapper
	{
		/// <summary>
		/// Only exceptions that surface from the awaited task are translated. Anything thrown while
		/// the caller builds the task happens before this method runs, and other exception types,
		/// including cancellation, pass through unchanged.
		/// </summary>
		public static async Task AwaitNvrRequestAsync(Task request)
		{
			try
			{
				await request;
			}
			catch (VapixProtocolException e)
			{
				throw new NvrProtocolException(e);
			}
			catch (NoContactException e)
			{
				throw new NvrNoContactException(e);
			}
			catch (InvalidCredentialsException e)
			{
				throw new NvrInvalidCredentialsException(e);
			}
			catch (VapixException e)
			{
				// The general VapixException case sits last so the specific handlers above are
				// tried first; any other VapixException becomes a base NvrException.
				throw new NvrException(e);
			}
		}

		public static async Task<T> AwaitNvrRequestAsync<T>(Task<T> request)
		{
			try
			{
				return await request;
			}
			catch (VapixProtocolException e)
			{
				throw new NvrProtocolException(e);
			}
			catch (NoContactException e)
			{
				throw new NvrNoContactException(e);
			}
			catch (InvalidCredentialsException e)
			{
				throw new NvrInvalidCredentialsException(e);
			}
			catch (VapixException e)
			{
				throw new NvrException(e);
			}
		}
	}
}
