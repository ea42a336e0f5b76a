// Stand-in for the maker's Axis.Vapix library: finding the authentication failure inside a VAPIX exception.
namespace Axis.Vapix
{
    using System;

    public static class VapixExceptionExtensions
    {
        /// <summary>
        /// Walks the exception and its inner exceptions and returns the first that says the
        /// device refused the credentials.
        /// </summary>
        public static bool TryFindVapixAuthenticationException(this VapixException exception, out VapixException authenticationException)
        {
            for (Exception e = exception; e != null; e = e.InnerException)
            {
                if (e is InvalidCredentialsException found)
                {
                    authenticationException = found;
                    return true;
                }
            }

            authenticationException = null;
            return false;
        }
    }
}
