using System.Collections.Generic;

namespace NorraRia.Internal.Private
{
    /// <summary>
    /// Default provider that never adds a session header.
    /// </summary>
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
