/*
 * Holds one question entry echoed in a response: the queried name, type and class. Only the first
 * question is kept on SrvRecord.
 */
namespace CameraCompanion.Sites.InternetSites.Private.Srv.Private
{
    internal class Question
    {
        public Question(string domain, int questionType, int questionClass)
        {
            Domain = domain;
            QuestionType = questionType;
            QuestionClass = questionClass;
        }

        public string Domain { get; }

        public int QuestionType { get; }

        public int QuestionClass { get; }
    }
}
