/*
 * Result type for the clients and parsers: HasError is true exactly when Status is not Ok. The
 * generic form adds Data, which the success constructor fills and the error constructors leave
 * null unless it is passed in.
 */
using System.Net.Http;
using NorraRia.Inventory;

namespace NorraRia
{
    public class Response
    {
        public Response(ResponseStatus status, string errorInfo = null)
        {
            // Only the status decides the error flag, so Ok with error text still gives HasError
            // false.
            HasError = status != ResponseStatus.Ok;
            Status = status;
            // A null errorInfo becomes an empty string.
            ErrorInfo = errorInfo ?? string.Empty;
        }

        public Response(HttpRequestException requestException)
        {
            Status = ResponseStatus.NetworkError;
            HasError = true;
            ErrorInfo = requestException.Message;
        }

        public bool HasError { get; }
        public ResponseStatus Status { get; }
        public string ErrorInfo { get; }
    }

    public class Response<T> : Response
        where T : class
    {
        public Response(ResponseStatus status, string errorInfo = null, T data = null)
            : base(status, errorInfo)
        {
            Data = data;
        }

        public Response(T data)
            : base(ResponseStatus.Ok, string.Empty)
        {
            Data = data;
        }

        /// <summary>
        /// Goes through the status constructor, so HasError and ErrorInfo match the non-generic
        /// network-error constructor.
        /// </summary>
        public Response(HttpRequestException requestException) : base(ResponseStatus.NetworkError, requestException.Message)
        {
        }

        public T Data { get; }
    }
}
