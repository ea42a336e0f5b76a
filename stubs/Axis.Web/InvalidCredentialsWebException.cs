// Stand-in for the maker's Axis.Web library: the error of a web-service call refused for invalid credentials.
namespace Axis.Web
{
    using System;

    [Serializable]
    public class InvalidCredentialsWebException : AxisWebException
    {
        public InvalidCredentialsWebException(string message)
            : base(message)
        {
        }
    }
}
