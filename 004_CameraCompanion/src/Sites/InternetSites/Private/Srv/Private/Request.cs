/*
 * Holds the two encoded parts of a DNS query and joins them when asked.
 */
using System.Collections.Generic;
using System.Linq;
using Axis.Core.Contracts;

namespace CameraCompanion.Sites.InternetSites.Private.Srv.Private
{
    // The SRV record request is defined on the form _{service}._{protocol}.{hostname}
    internal class Request
    {
        private readonly IEnumerable<byte> header;
        private readonly IEnumerable<byte> question;

        public Request(IEnumerable<byte> header, IEnumerable<byte> question)
        {
            Parameter.RequiresNotNull(header);
            Parameter.RequiresNotNull(question);

            this.header = header;
            this.question = question;
        }

        /// <summary>
        /// Concat is lazy, so the header and question bytes are joined again on each enumeration.
        /// </summary>
        public IEnumerable<byte> RequestData => header.Concat(question);
    }
}
