/*
 * Holds a parsed DNS response as RecordDataReader returns it: the header, the first question, the
 * first answer, the authority entries and only the IPv4 additional entries. Question and Answer
 * are null when their sections are empty, so RecordResolver checks Answer before use.
 */
using System.Collections.Generic;

namespace CameraCompanion.Sites.InternetSites.Private.Srv.Private
{
    internal class SrvRecord
    {
        public SrvRecord(Header header, Question question, Answer answer, IEnumerable<Authority> authorityEntries, IEnumerable<Additional> additionalEntries)
        {
            Header = header;
            Question = question;
            Answer = answer;
            AuthorityEntries = authorityEntries;
            AdditionalEntries = additionalEntries;
        }

        public Header Header { get; }

        public Question Question { get; }

        public Answer Answer { get; }

        public IEnumerable<Authority> AuthorityEntries { get; }

        public IEnumerable<Additional> AdditionalEntries { get; }
    }
}
