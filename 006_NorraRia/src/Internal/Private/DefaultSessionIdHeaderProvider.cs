using System.Collections.Generic;
using Axis.Core.DependencyInjection;

namespace NorraRia.Internal.Private
{
    /// <summary>
    /// Default provider that never adds a session header.
    /// Left out of the container scan: the scan loads NorraRia after ObbeVia, so this provider would
    /// shadow the program's NorraRiaHeaderProvider and no session header would ever be sent.
    /// </summary>
    [ExcludeRegistration]
    internal class DefaultSessionIdHeaderProvider : ISessionIdHeaderProvider
    {
        /// <summary>
        /// A null nullable value means "no header", which the sending client checks for before
        /// adding anything.
        /// </summary>
        private static readonly KeyValuePair<string, string>? EmptyHeader = null;

        public KeyValuePair<string, string>? GetHeader()
        {
            return EmptyHeader;
        }
    }
}
