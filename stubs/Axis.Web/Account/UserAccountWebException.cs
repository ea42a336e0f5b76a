// Stand-in for the maker's Axis.Web account library: the error of a failed account request.
namespace Axis.Web.Account
{
    using System;

    [Serializable]
    public class UserAccountWebException : AxisWebException
    {
        public UserAccountWebException(string message)
            : base(message)
        {
        }
    }
}
