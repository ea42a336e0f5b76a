/*
 * Holds the outcome of an SRV lookup: success carries a non-null endpoint, while Failed has
 * IsSuccessful false and a null IpEndPoint.
 */
using System.Net;
using Axis.Core.Contracts;

namespace CameraCompanion.Sites.InternetSites.Private.Srv
{
    // IP address on the form <IPAddress>:<Port>
    internal class SrvRecordResult
    {
        public SrvRecordResult(IPEndPoint ipEndPoint)
        {
            Parameter.RequiresNotNull(ipEndPoint);
            IpEndPoint = ipEndPoint;
            IsSuccessful = true;
        }

        private SrvRecordResult() { }

        /// <summary>
        /// Each access creates a new failed instance.
        /// </summary>
        public static SrvRecordResult Failed => new SrvRecordResult { IsSuccessful = false };

        public IPEndPoint IpEndPoint { get; }

        public bool IsSuccessful { get; private set; }
    }
}
