/*
 * Holds the first answer record of an SRV response: the common record fields plus the SRV data,
 * which is priority, weight, port and target host name. RecordResolver uses only Port and Target.
 */
namespace CameraCompanion.Sites.InternetSites.Private.Srv.Private
{
    internal class Answer
    {
        public Answer(string domain, int answerType, int answerClass, uint ttl, int responseLength, int priority, int weight, int port, string target)
        {
            Domain = domain;
            AnswerType = answerType;
            AnswerClass = answerClass;
            TTL = ttl;
            ResponseLength = responseLength;
            Priority = priority;
            Weight = weight;
            Port = port;
            Target = target;
        }

        public string Domain { get; }

        public int AnswerType { get; }

        public int AnswerClass { get; }

        public uint TTL { get; }

        public int ResponseLength { get; }

        public int Priority { get; }

        public int Weight { get; }

        public int Port { get; }

        /// <summary>
        /// Read by ReadDomainName, so it ends with a dot. It is compared exactly with
        /// Additional.Domain.
        /// </summary>
        public string Target { get; }
    }
}
