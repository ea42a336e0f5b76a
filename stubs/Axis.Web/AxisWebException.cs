// Stand-in for the maker's Axis.Web library: the error of a failed web-service call.
namespace Axis.Web
{
    using System;

    [Serializable]
    public class AxisWebException : Exception
    {
        public AxisWebException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
