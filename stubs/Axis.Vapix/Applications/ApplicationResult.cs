// Stand-in for the maker's Axis.Vapix device API: the answer to setting an application's configuration.
namespace Axis.Vapix.Applications
{
    public class ApplicationResult
    {
        public ApplicationResult(bool isSuccess, string errorType = null, string errorMessage = null)
        {
            IsSuccess = isSuccess;
            ErrorType = errorType;
            ErrorMessage = errorMessage;
        }

        public bool IsSuccess { get; }

        public string ErrorType { get; }

        public string ErrorMessage { get; }
    }
}
