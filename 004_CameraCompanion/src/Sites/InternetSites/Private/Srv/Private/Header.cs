/*
 * Holds the fixed header of a DNS response: the id, the flags and the four section counts.
 * RecordDataReader uses the counts to decide how many entries to read in each section, in wire
 * order.
 */
namespace CameraCompanion.Sites.InternetSites.Private.Srv.Private
{
    internal class Header
    {
        public Header(int id, int flags, int nbrOfQuestions, int nbrOfAnswers, int nbrOfAuthorities, int nbrOfAdditionals)
        {
            Id = id;
            Flags = flags;
            NbrOfQuestions = nbrOfQuestions;
            NbrOfAnswers = nbrOfAnswers;
            NbrOfAuthorities = nbrOfAuthorities;
            NbrOfAdditionals = nbrOfAdditionals;
        }

        public int Id { get; }

        public int Flags { get; }

        public int NbrOfQuestions { get; }

        public int NbrOfAnswers { get; }

        public int NbrOfAuthorities { get; }

        public int NbrOfAdditionals { get; }
    }
}
