/*
 * Parses a raw DNS response into an SrvRecord. One DataReader cursor passes through the section
 * readers in wire order: header, questions, answers, authority, then additional. Each reader
 * consumes exactly its header count of entries, so the next section starts where the previous one
 * ended. Only the first question and the first answer are kept, but every entry is read so the
 * cursor stays aligned. Short data gives zero values instead of exceptions.
 */
using System.Collections.Generic;
using System.Linq;
using Axis.Core.Contracts;

namespace CameraCompanion.Sites.InternetSites.Private.Srv.Private
{
    internal class RecordDataReader : IRecordDataReader
    {
        public SrvRecord ParseData(IEnumerable<byte> recordData)
        {
            Parameter.RequiresNotNull(recordData);

            // The sequence is turned into an array so DataReader can read it by index.
            var dataReader = new DataReader(recordData.ToArray());

            // These calls share the cursor, so their order must match the wire layout. Reordering
            // them would misread every later field.
            var header = CreateHeader(dataReader);
            var question = CreateQuestion(header.NbrOfQuestions, dataReader);
            var answer = CreateAnswer(header.NbrOfAnswers, dataReader);
            var authorityEntries = CreateAuthoritySection(header.NbrOfAuthorities, dataReader);
            var additionalEntries = CreateAdditionalSection(header.NbrOfAdditionals, dataReader);

            return new SrvRecord(header, question, answer, authorityEntries, additionalEntries);
        }

        private static Header CreateHeader(DataReader dataReader)
        {
            // Twelve bytes as six 16-bit fields. C# evaluates arguments left to right, so they
            // fill id, flags and the question, answer, authority and additional counts in that
            // order.
            return new Header(
                dataReader.ReadUInt16(),
                dataReader.ReadUInt16(),
                dataReader.ReadUInt16(),
                dataReader.ReadUInt16(),
                dataReader.ReadUInt16(),
                dataReader.ReadUInt16());
        }

        private static Question CreateQuestion(int nbrOfQuestions, DataReader dataReader)
        {
            var questionSection = new List<Question>();
            for (var i = 0; i < nbrOfQuestions; i++)
            {
                // Each question is a name followed by a 16-bit type and a 16-bit class.
                questionSection.Add(new Question(
                    dataReader.ReadDomainName(),
                    dataReader.ReadUInt16(),
                    dataReader.ReadUInt16()));
            }

            // Null when the response has no questions.
            return questionSection.FirstOrDefault();
        }

        private static Answer CreateAnswer(int nbrOfAnswers, DataReader dataReader)
        {
            var answerSection = new List<Answer>();
            for (var i = 0; i < nbrOfAnswers; i++)
            {
                // Fields in wire order: name, type, class, 32-bit TTL, data length, then the SRV
                // data fields priority, weight, port and target name.
                answerSection.Add(new Answer(
                    dataReader.ReadDomainName(),
                    dataReader.ReadUInt16(),
                    dataReader.ReadUInt16(),
                    dataReader.ReadUInt32(),
                    dataReader.ReadUInt16(),
                    dataReader.ReadUInt16(),
                    dataReader.ReadUInt16(),
                    dataReader.ReadUInt16(),
                    dataReader.ReadDomainName()));
            }

            // Only the first answer is returned, or null when there are none. The others are read
            // only to move the cursor forward.
            return answerSection.FirstOrDefault();
        }

        private static IEnumerable<Authority> CreateAuthoritySection(int nbrOfAuthorities, DataReader dataReader)
        {
            var authoritySection = new List<Authority>();
            for (var i = 0; i < nbrOfAuthorities; i++)
            {
                // The record data of an authority entry is read as a domain name.
                authoritySection.Add(new Authority(
                    dataReader.ReadDomainName(),
                    dataReader.ReadUInt16(),
                    dataReader.ReadUInt16(),
                    dataReader.ReadUInt32(),
                    dataReader.ReadUInt16(),
                    dataReader.ReadDomainName()));
            }

            return authoritySection;
        }

        private static IEnumerable<Additional> CreateAdditionalSection(int nbrOfAdditionals, DataReader dataReader)
        {
            var additionalSection = new List<Additional>();
            // Each entry's data is read by its stated length. Only 4-byte (IPv4) addresses are
            // kept; other records, such as IPv6 addresses, are passed over.
            for (var i = 0; i < nbrOfAdditionals; i++)
            {
                var name = dataReader.ReadDomainName();
                var type = dataReader.ReadUInt16();
                var recordClass = dataReader.ReadUInt16();
                var timeToLive = dataReader.ReadUInt32();
                var dataLength = dataReader.ReadUInt16();
                // The data bytes are always consumed, even when the entry is dropped, so the next
                // entry starts at the right byte.
                var data = dataReader.ReadBytes(dataLength);
                // Only the data length decides whether an entry is kept. Four bytes become an IPv4
                // address, while a 16-byte entry is read and dropped.
                if (dataLength == 4)
                {
                    additionalSection.Add(new Additional(
                        name,
                        type,
                        recordClass,
                        timeToLive,
                        dataLength,
                        new System.Net.IPAddress(data)));
                }
            }

            return additionalSection;
        }
    }
}
